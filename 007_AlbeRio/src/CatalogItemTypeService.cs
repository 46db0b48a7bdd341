/*
 * Serves catalog item type names and view models per culture, reading each list from the versioned
 * cache and loading it from CatalogItemTypeRepository on a miss. Keys are the constant plus the
 * culture ID, with a "Model" suffix for the models list and a "Time" suffix for the refresh stamp.
 * RefreshCache clears both lists for one culture and writes the stamp.
 */
using System;
using System.Collections.Generic;
using AlveNia.Models.ItemTypeModels;
using AlveNia.Repository;

namespace AlbeRio
{
    public class CatalogItemTypeService
    {
        const string _catalogItemTypeCacheKey = "catalogItemTypeCacheKey";

        private readonly CatalogItemTypeRepository _catalogItemTypeRepository;
        private readonly CultureService _cultureService;
        private readonly CacheService _cacheService;

        public CatalogItemTypeService()
        {
            _catalogItemTypeRepository = new CatalogItemTypeRepository();
            _cultureService = new CultureService();
            _cacheService = new CacheService();
        }
        
        /// <summary>
        /// Read on every access, so keys follow whatever culture CultureService reports at that
        /// moment.
        /// </summary>
        private string CacheKeyWithCulture
        {
            get
            {
                return _catalogItemTypeCacheKey + _cultureService.CurrentCultureID;
            }
        }

        public List<KeyValuePair<long, string>> GetCategoryTypeNames()
        {
            List<KeyValuePair<long, string>> categoryTypes = _cacheService.Get<List<KeyValuePair<long, string>>>(CacheKeyWithCulture);

            // An empty cached list counts as a miss, so an empty repository result is fetched
            // again on each call.
            if (categoryTypes == null || categoryTypes.Count == 0)
            {
                categoryTypes = _catalogItemTypeRepository.GetCategoryTypeNames();
                _cacheService.Set(CacheKeyWithCulture, categoryTypes, int.MaxValue);
            }

            return categoryTypes;
        }

        public List<ItemTypeViewModel> GetCategoryTypeModels()
        {
            List<ItemTypeViewModel> categoryTypeModels = _cacheService.Get<List<ItemTypeViewModel>>(CacheKeyWithCulture + "Model");
            
            if (categoryTypeModels == null || categoryTypeModels.Count == 0)
            {
                categoryTypeModels = _catalogItemTypeRepository.GetCategoryTypeModels();
                _cacheService.Set(CacheKeyWithCulture + "Model", categoryTypeModels, int.MaxValue);
            }

            return categoryTypeModels;
        }

        /// <summary>
        /// The trimmed culture must have the same form as CurrentCultureID so that the removed keys
        /// are the ones Get reads; for example, " en" removes catalogItemTypeCacheKeyen.
        /// </summary>
        public void RefreshCache(string culture)
        {
            _cacheService.Remove(_catalogItemTypeCacheKey + culture.Trim());
            _cacheService.Remove(_catalogItemTypeCacheKey + culture.Trim() + "Model");
            _cacheService.Set(_catalogItemTypeCacheKey + culture.Trim() + "Time", DateTime.Now.Ticks.ToString(), int.MaxValue);
        }
        
        /// <summary>
        /// Returns the bare ticks string without the version prefix, or null when no stamp exists
        /// under the current version.
        /// </summary>
        public string GetLastTime(string culture)
        {
            return _cacheService.Get<string>(_catalogItemTypeCacheKey + culture.Trim() + "Time");
        }
    }
}
