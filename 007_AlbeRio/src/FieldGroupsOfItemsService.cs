/*
 * Serves item field-group view models for the current culture from the versioned cache, loading
 * them from FieldGroupsOfItemsRepository on a miss; AppCachedDataManager reads this list for its
 * field checks. RefreshCache clears one culture's entry and stores a ticks stamp, which
 * GetLastTime returns with the version prefix.
 */
using System;
using System.Collections.Generic;
using AlveNia.Models.ContractFieldGroupModels;
using AlveNia.Repository;

namespace AlbeRio
{
    public class FieldGroupsOfItemsService
    {
        /// <summary>
        /// The value starts with an underscore and ends with a space, so every key reads like
        /// "_fieldGroupsOfItemsCacheKey en".
        /// </summary>
        const string _fieldGroupsOfItemsCacheKey = "_fieldGroupsOfItemsCacheKey ";

        private readonly FieldGroupsOfItemsRepository _fieldGroupsOfItemsRepository;
        private readonly CultureService _cultureService;
        private readonly CacheService _cacheService;

        public FieldGroupsOfItemsService()
        {
            _fieldGroupsOfItemsRepository = new FieldGroupsOfItemsRepository();
            _cultureService = new CultureService();
            _cacheService = new CacheService();
        }

        private string CacheKeyWithCulture
        {
            get
            {
                return _fieldGroupsOfItemsCacheKey + _cultureService.CurrentCultureID;
            }
        }

        public List<FieldGroupViewModel> GetFieldGroupModels()
        {
            List<FieldGroupViewModel> fieldGroupModels = _cacheService.Get<List<FieldGroupViewModel>>(CacheKeyWithCulture);

            if (fieldGroupModels == null || fieldGroupModels.Count == 0)
            {
                fieldGroupModels = _fieldGroupsOfItemsRepository.GetFieldGroupModels();
                _cacheService.Set(CacheKeyWithCulture, fieldGroupModels, int.MaxValue);
            }
            return fieldGroupModels;
        }

        public string GetLastTime(string culture)
        {
            return _cacheService.AppCacheVersion + _cacheService.Get<string>(_fieldGroupsOfItemsCacheKey + culture + "Time");
        }

        /// <summary>
        /// culture is used untrimmed here, so it must match CurrentCultureID exactly, padding
        /// included, to remove the entry that GetFieldGroupModels reads.
        /// </summary>
        public void RefreshCache(string culture)
        {
            _cacheService.Remove(_fieldGroupsOfItemsCacheKey + culture);
            _cacheService.Set(_fieldGroupsOfItemsCacheKey + culture + "Time", DateTime.Now.Ticks.ToString(), int.MaxValue);
        }
    }
}
