/*
 * Returns category names, single category models and child category lists through a cache. Keys
 * are the category key, the current culture ID and a suffix, and a miss loads from the repository.
 * Other queries go straight to the repository. RefreshCache clears the current culture's entries,
 * with every per-ID entry removed by prefix. CategoryImport parses an exported JSON package and
 * imports it to get a bundle ID. It then saves each valid contract type and field group through
 * SysTableCommonManager.
 */
using System;
using System.Collections.Generic;
using TopContractsBLBase;
using BelneVio;
using AlveNia;
using AlveNia.Models.CategoryModels;
using AlveNia.Repository;

namespace AlbeRio.Service
{
    public class CategoryService
    {
        private const string _categoryCacheKey = "categoryCacheKey";

        private readonly CategoryRepository _categoryRepository;
        private readonly CacheService _cacheService;
        private readonly CultureService _cultureService;
        public CategoryService()
        {
            _categoryRepository = new CategoryRepository();
            _cacheService = new CacheService();
            _cultureService = new CultureService();
        }


        public List<KeyValuePair<long, string>> GetCategoryNames()
        {
            var model = _cacheService.Get<List<KeyValuePair<long, string>>>(this.CacheKeyWithCulture + "Names");
            // Only null counts as a miss here, so a cached empty list is returned as it is, unlike
            // in the role and status lookups.
            if (model == null )
            {
                model = _categoryRepository.GetCategoryNames();
                _cacheService.Set(CacheKeyWithCulture + "Names", model, int.MaxValue);
            }
            return model;
        }

        public CategoryViewModel Get(long categoryID)
        {
            // Each category ID has its own entry, e.g. ID 12 is stored under "categoryCacheKey",
            // then the culture ID, then "ModelByID12".
            var model = _cacheService.Get<CategoryViewModel>(this.CacheKeyWithCulture + "ModelByID" + categoryID.ToString());
            if (model == null)
            {
                model = _categoryRepository.GetCategoryModels(categoryID);
                _cacheService.Set(CacheKeyWithCulture + "ModelByID" +  categoryID.ToString(), model, int.MaxValue);
            }

            return model;
        }
        public List<KeyValuePair<long, string>> GetChildCategoryItems(long existContractCategoryID )
        {
            var model = _cacheService.Get<List<KeyValuePair<long, string>>>(this.CacheKeyWithCulture +"ChildsByID"+ existContractCategoryID.ToString());
            if (model == null )
            {
                // The repository is given the current culture ID, the same culture used in the
                // cache key.
                model = _categoryRepository.GetChildCategoryItems(existContractCategoryID, _cultureService.CurrentCultureID);
                _cacheService.Set(CacheKeyWithCulture + "ChildsByID" + existContractCategoryID.ToString(), model, int.MaxValue);
            }
            return model;
        }
        public List<AutoSuggestChildRelated> GetAutoSuggestChildRelatedItems(long contractID, long existContractCategoryID)
        {
            return _categoryRepository.GetAutoSuggestChildRelatedItems(contractID, existContractCategoryID);
        }
        public bool IsAutoDeleteCategoryChild(long sourceCategoryID, long targetCategoryID)
        {
            return _categoryRepository.IsAutoDeleteCategoryChild( sourceCategoryID,  targetCategoryID);
        }
        public void RefreshCache(string culture)
        {
            // Removal is built from the current culture's keys; the culture argument only names
            // the time entry.
            _cacheService.Remove(CacheKeyWithCulture + "Names");
            // Prefix removal clears the entries for all category IDs at once.
            _cacheService.RemoveStartingWith(CacheKeyWithCulture + "ModelByID");
            _cacheService.RemoveStartingWith(CacheKeyWithCulture + "ChildsByID");
            _cacheService.Set(_categoryCacheKey + culture + "Time", DateTime.Now.Ticks.ToString(), int.MaxValue);
        }
        public string GetLastTime(string culture)
        {
            return _cacheService.AppCacheVersion + _cacheService.Get<string>(_categoryCacheKey + culture + "Time");
        }

        public bool IsHasChildCategoryItems(long existContractCategoryID)
        {
            return _categoryRepository.IsHasChildCategoryItems(existContractCategoryID);
        }

        public void CategoryImport(string strJSONCategoryExport, InfoPipe infoPipe)
        {
            CategoryExport categoryExport = new CategoryExport();
            // The object built by LoadByJSON replaces the freshly constructed instance.
            categoryExport = categoryExport.LoadByJSON(strJSONCategoryExport);

            // Import runs before both loops, and the bundle ID it returns is passed along with
            // each contract type that is saved.
            long ContractDetailBundleID = categoryExport.Import();

            int savedDatabaseRowCount = 0;

            //Import contract types
            foreach (var item in categoryExport.ListItemType)
            {
                // Items that fail validation are skipped without any error.
                if (new DataImportManager().ValidateContractTypeXMLData(item) == XMLImportValidationResult.Valid)
                {
                    if (item != null)
                    {
                        List<SysTableEntryBaseOfBase> ContractTypesToSave = ContractTypesXML.GetContractTypesToSave(item);

                        ContractTypesToSave = ContractTypesXML.GetContractTypesToSave(item, ContractDetailBundleID);

                        SysTableCommonManager sysTableCommonManager = new SysTableCommonManager();
                        // Saved row counts add up across the contract types.
                        savedDatabaseRowCount += sysTableCommonManager.SaveTable(infoPipe, ContractTypesToSave, SysTables.ContractTypes);
                    }
                }
            }

            foreach (var item in categoryExport.ListFieldGroup)
            {
                if (new DataImportManager().ValidateFieldGroupXMLData(item) == XMLImportValidationResult.Valid)
                {
                    if (item != null)
                    {
                        List<SysTableEntryBaseOfBase> FieldGroupsToSave = FieldGroupsXML.GetFieldGroupsToSave(item);
                        SysTableCommonManager sysTableCommonManager = new SysTableCommonManager();
                        savedDatabaseRowCount = sysTableCommonManager.SaveTable(infoPipe, FieldGroupsToSave, SysTables.Fields);
                        // The group's formula fields are decoded after its table has been saved.
                        FieldGroupsXML.DecodeFormulaFields(item);
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilt on every read, so cache keys follow the culture that is current when each call
        /// is made.
        /// </summary>
        private string CacheKeyWithCulture
        {
            get
            {
                return _categoryCacheKey + this._cultureService.CurrentCultureID;
            }
        }
    }
}
