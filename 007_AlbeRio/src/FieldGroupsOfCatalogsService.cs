/*
 * Serves catalog field-group view models for the current culture from the versioned cache, under
 * one key per culture, and loads them from FieldGroupsOfCatalogsRepository on a miss. RefreshCache
 * removes that key for a given culture and writes a ticks stamp.
 */
using System;
using System.Collections.Generic;
using AlveNia.Models.ContractFieldGroupModels;
using AlveNia.Repository;

namespace AlbeRio
{
    public class FieldGroupsOfCatalogsService
    {
        /// <summary>
        /// Named like the catalog item type key but holds a different value, so the keys of the two
        /// services do not collide.
        /// </summary>
        const string _catalogItemTypeCacheKey = "fieldGroupOfCatalogCacheKey";
            
        private readonly FieldGroupsOfCatalogsRepository _fieldGroupsOfCatalogsRepository;
        private readonly CultureService _cultureService;
        private readonly CacheService _cacheService;

        public FieldGroupsOfCatalogsService()
        {
            _fieldGroupsOfCatalogsRepository = new FieldGroupsOfCatalogsRepository();
            _cultureService = new CultureService();
            _cacheService = new CacheService();
        }

        private string CacheKeyWithCulture
        {
            get
            {
                return _catalogItemTypeCacheKey + _cultureService.CurrentCultureID;
            }
        }

        public List<FieldGroupViewModel> GetCatalogFieldGroupModels()
        {
            List<FieldGroupViewModel> CatalogFieldGroupModels = _cacheService.Get<List<FieldGroupViewModel>>(CacheKeyWithCulture);

            // An empty cached list is treated as a miss and reloaded.
            if (CatalogFieldGroupModels == null || CatalogFieldGroupModels.Count == 0)
            {
                CatalogFieldGroupModels = _fieldGroupsOfCatalogsRepository.GetCatalogFieldGroupModels();
                _cacheService.Set(CacheKeyWithCulture, CatalogFieldGroupModels, int.MaxValue);
            }
            return CatalogFieldGroupModels;
        }

        public void RefreshCache(string culture)
        {
            _cacheService.Remove(_catalogItemTypeCacheKey + culture.Trim());
            _cacheService.Set(_catalogItemTypeCacheKey + culture.Trim() + "Time", DateTime.Now.Ticks.ToString(), int.MaxValue);
        }

        /// <summary>
        /// Unlike most GetLastTime methods here, it returns the bare ticks without AppCacheVersion,
        /// or null if no stamp exists under the current version.
        /// </summary>
        public string GetLastTime(string culture)
        {
            return _cacheService.Get<string>(_catalogItemTypeCacheKey + culture.Trim() + "Time");
        }
    }
}
