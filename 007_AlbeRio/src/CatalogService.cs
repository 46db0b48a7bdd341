/*
 * Serves per-catalog selector lists from a cache, loading them from CatalogRepository on a miss
 * and filtering them by text on each call. Each catalog ID has two cache entries: the list under
 * "catalogCachKey" + ID, and a version stamp of DateTime ticks under "catalogCachKeyTime" + ID.
 * RefreshCache and RefreshAllCache remove the list and write a new stamp. GetLastTime and
 * GetAllCatalogWithCacheKey report the stamps, combined with CacheService.AppCacheVersion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlveNia.Repository;

namespace AlbeRio
{
    public class CatalogService
    {
        private const string _catalogCachKey = "catalogCachKey";
        private const string _catalogCachKeyTime = "catalogCachKeyTime";

        readonly CatalogRepository _catalogRepository;
        readonly CacheService _cacheService;

        public CatalogService()
        {
            _catalogRepository = new CatalogRepository();
            _cacheService = new CacheService();
        }

        /// <summary>
        /// 获取某CatalogContractTypeID对应的所有目录列表
        /// </summary>
        /// <param name="CatalogContractTypeID">CatalogContractTypeID</param>
        /// <param name="searchText">过滤与searchText相同的项</param>
        /// <param name="exactMatch">是否精确匹配</param>
        /// <returns>返回 List&lt;KeyValuePair&gt; </returns>
        public List<KeyValuePair<long, CatalogValueForCache>> GetSelectorFieldList(long CatalogContractTypeID, string searchText = null, bool exactMatch = false)
        {
            // Both an absent entry and an empty cached list count as a miss, so a catalog with no
            // items is loaded from the repository again on every call.
            List<KeyValuePair<long, CatalogValueForCache>> Catalogs = _cacheService.Get<List<KeyValuePair<long, CatalogValueForCache>>>(_catalogCachKey + CatalogContractTypeID);
            if (Catalogs == null || Catalogs.Count == 0)
            {
                Catalogs = _catalogRepository.GetSelectorFieldList(CatalogContractTypeID);
                _cacheService.Set(_catalogCachKey + CatalogContractTypeID, Catalogs, int.MaxValue);
            }
            //搜索
            if (!string.IsNullOrWhiteSpace(searchText))
            {
                // Both paths compare lowercased strings and treat a null Value as empty.
                // Where/ToList builds a new list, so the cached list is left unfiltered.
                if (exactMatch)
                    Catalogs = Catalogs.Where(x => (x.Value.Value ?? string.Empty).ToLower() == searchText.ToLower()).ToList();
                else
                    Catalogs = Catalogs.Where(x => (x.Value.Value ?? string.Empty).ToLower().Contains(searchText.ToLower())).ToList();
            }

            return Catalogs;
        }

        //获取所有
        public List<KeyValuePair<long, string>> GetAllCatalogWithCacheKey()
        {
            // Reads the stamp of every catalog ID, pairing each ID with AppCacheVersion plus its
            // ticks.
            return _catalogRepository.GetCatalogIDs().Select(x => new KeyValuePair<long, string>(x, GetLastTime(x))).ToList();
        }

        public void RefreshCache(long ID)
        {
            _cacheService.Remove(_catalogCachKey + ID);
            // Writing new ticks changes the value GetLastTime returns for this ID.
            _cacheService.Set(_catalogCachKeyTime + ID, DateTime.Now.Ticks.ToString(), int.MaxValue);
        }

        public void RefreshAllCache()
        {
            // The ticks are taken once, so every catalog gets the same stamp in one refresh.
            long time = DateTime.Now.Ticks;
            foreach (var catalog in GetAllCatalogWithCacheKey())
            {
                _cacheService.Remove(_catalogCachKey + catalog.Key);
                _cacheService.Set(_catalogCachKeyTime + catalog.Key, time.ToString(), int.MaxValue);
            }
        }

        public string GetLastTime(long ID)
        {
            return _cacheService.AppCacheVersion + _cacheService.Get<string>(_catalogCachKeyTime + ID);
        }

        public List<long> GetAllCatalog()
        {
            return _catalogRepository.GetCatalogIDs();
        }
    }
}
