/*
 * Serves contract names and contract details per permitted user, caching each list or object in
 * the versioned cache and loading it from ContractRepository on a miss. Name lists and detail
 * objects are keyed by user, and the category name lists also by category. Search text filters a
 * copy after the cache step. RefreshCache drops all three key families and writes a refresh stamp
 * that GetLastTime reports.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlveNia;
using AlveNia.Repository;

namespace AlbeRio
{
    public class ContractService
    {
        const string _contractCacheKey = "contractCacheKey";

        private readonly ContractRepository _contractesRepository;
        private readonly CacheService _cacheService;

        public ContractService()
        {
            _contractesRepository = new ContractRepository();
            _cacheService = new CacheService();
        }
        
        /// <summary>
        /// The cache holds the unfiltered list for a category and user; for example, category 3 and
        /// user 7 use the key contractCacheKeyByParamas_3_7. searchText narrows only the returned
        /// copy.
        /// </summary>
        public List<KeyValuePair<long, string>> GetItemNamesWithParams(long categoryID, long permittedUserID, string searchText)
        {
            List<KeyValuePair<long, string>> contractNames = _cacheService.Get<List<KeyValuePair<long, string>>>(_contractCacheKey + "ByParamas_" + categoryID.ToString() + "_" + permittedUserID.ToString());

            if (contractNames == null || contractNames.Count == 0)
            {
                contractNames = _contractesRepository.GetItemNamesByCategory(categoryID, permittedUserID);
                _cacheService.Set(_contractCacheKey + "ByParamas_" + categoryID.ToString() + "_" + permittedUserID.ToString(), contractNames, int.MaxValue);
            }

            if (!String.IsNullOrWhiteSpace(searchText))
            {
                // A case-insensitive substring match after trimming both sides, so " Ab " matches
                // "xaBy".
                contractNames = contractNames.Where(x => x.Value.Trim().ToLower().Contains(searchText.ToLower().Trim())).ToList();
            }

            return contractNames;
        }

        /// <summary>
        /// Not cached: each call goes to the repository.
        /// </summary>
        public string GetItemNameByID(long ID)
        {
            return _contractesRepository.GetItemNameByID(ID);
        }

        public Contract GetItemDALPropertiesByID(long ID, long permittedUserID)
        {
            Contract contract = _cacheService.Get<Contract>(_contractCacheKey + "DALs" + ID + "_" + permittedUserID.ToString());
            if (contract == null)
            {
                contract = _contractesRepository.GetItemDALPropertiesByID(ID, permittedUserID);
                _cacheService.Set(_contractCacheKey + "DALs" + ID + "_" + permittedUserID.ToString(), contract, int.MaxValue);
            }

            return contract;
        }
        
        public List<KeyValuePair<long, string>> GetItemNames(long permittedUserID)
        {
            List<KeyValuePair<long, string>> contractTitles = _cacheService.Get<List<KeyValuePair<long, string>>>(_contractCacheKey + "Names" + permittedUserID.ToString());
            if (contractTitles == null || contractTitles.Count == 0)
            {
                contractTitles = _contractesRepository.GetItemNamesPermitted(permittedUserID);
                _cacheService.Set(_contractCacheKey + "Names" + permittedUserID.ToString(), contractTitles, int.MaxValue);
            }
            return contractTitles;
        }

        /// <summary>
        /// Each RemoveStartingWith call sets a new restart stamp shared by every CacheService, so
        /// the entries of all services become unreachable, not only contract entries. The stamp
        /// below is then written under the newest version.
        /// </summary>
        public void RefreshCache()
        {
            _cacheService.RemoveStartingWith(_contractCacheKey + "Names");
            _cacheService.RemoveStartingWith(_contractCacheKey + "ByParamas_");
            _cacheService.RemoveStartingWith(_contractCacheKey + "DALs");
            _cacheService.Set(_contractCacheKey + "Time", DateTime.Now.Ticks.ToString(), int.MaxValue);
        }

        /// <summary>
        /// Prefixed with AppCacheVersion, so the result changes after any stamp reset, even when no
        /// ticks are stored.
        /// </summary>
        public string GetLastTime()
        {
            return _cacheService.AppCacheVersion + _cacheService.Get<string>(_contractCacheKey + "Time");
        }
    }
}
