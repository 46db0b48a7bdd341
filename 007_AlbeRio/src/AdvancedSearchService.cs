/*
 * Stores a refresh timestamp as a ticks string in the versioned cache, and reports it prefixed
 * with the cache version.
 */
using System;

namespace AlbeRio
{
    public class AdvancedSearchService
    {
        const string _AdvancedSearchCachKey = "AdvancedSearchCachKey";
        private readonly CacheService _cacheService;

        public AdvancedSearchService()
        {
            _cacheService = new CacheService();
        }

        public void RefreshCache()
        {
            _cacheService.Set(_AdvancedSearchCachKey + "Time", DateTime.Now.Ticks.ToString(), int.MaxValue);
        }

        public string GetLastTime()
        {
            // If RefreshCache has not run under the current version, Get returns null, so only the
            // version is returned.
            return _cacheService.AppCacheVersion + _cacheService.Get<string>(_AdvancedSearchCachKey + "Time");
        }
    }
}
