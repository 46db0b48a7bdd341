/*
 * Serves event type names and view models per culture from the versioned cache, keyed by the
 * constant plus the current culture ID, with a "Models" suffix for the models list. Both load from
 * EventTypeRepository on a miss. Names can be narrowed by search text. RefreshCache clears both
 * entries for one culture and writes a stamp, which GetLastTime reports with the version prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlveNia.Models.EventTypeModels;
using AlveNia.Repository;

namespace AlbeRio
{
    public class EventTypeService
    {
        const string _eventTypeCacheKey = "eventTypeCacheKey";

        private readonly EventTypeRepository _eventTypeRepository;
        private readonly CultureService _cultureService;
        private readonly CacheService _cacheService;

        public EventTypeService()
        {
            _eventTypeRepository = new EventTypeRepository();
            _cultureService = new CultureService();
            _cacheService = new CacheService();
        }

        /// <summary>
        /// searchText is applied after caching, so the cached list stays unfiltered; for example, "
        /// Meet" keeps "Team meeting".
        /// </summary>
        public List<KeyValuePair<long, string>> GetEventTypesNames(string searchText)
        {
            List<KeyValuePair<long, string>> eventTypeNames = _cacheService.Get<List<KeyValuePair<long, string>>>(CacheKeyWithCulture);

            // An empty list counts as a miss, so the repository is queried again.
            if (eventTypeNames == null || eventTypeNames.Count == 0)
            {
                eventTypeNames = _eventTypeRepository.GetEventTypesNames();
                _cacheService.Set(CacheKeyWithCulture, eventTypeNames, int.MaxValue);
            }

            if (!String.IsNullOrWhiteSpace(searchText))
            {
                eventTypeNames = eventTypeNames.Where(x => x.Value.Trim().ToLower().Contains(searchText.ToLower().Trim())).ToList();
            }
            return eventTypeNames;
        }

        public List<EventTypeViewModel> GetEventTypesModels()
        {
            List<EventTypeViewModel> eventTypesModels = _cacheService.Get<List<EventTypeViewModel>>(CacheKeyWithCulture + "Models");
            
            if (eventTypesModels == null || eventTypesModels.Count == 0)
            {
                // The models come from GetAllList, which is a different repository call from the
                // one behind the names list.
                eventTypesModels = _eventTypeRepository.GetAllList();
                _cacheService.Set(CacheKeyWithCulture + "Models", eventTypesModels, int.MaxValue);
            }
            return eventTypesModels;
        }

        /// <summary>
        /// culture is trimmed before the keys are built, so " de " and "de" clear the same entries.
        /// </summary>
        public void RefreshCache(string culture)
        {
            _cacheService.Remove(_eventTypeCacheKey + culture.Trim());
            _cacheService.Remove(_eventTypeCacheKey + culture.Trim() + "Models");
            _cacheService.Set(_eventTypeCacheKey + culture.Trim() + "Time", DateTime.Now.Ticks.ToString(), int.MaxValue);
        }

        public string GetLastTime(string culture)
        {
            return _cacheService.AppCacheVersion + _cacheService.Get<string>(_eventTypeCacheKey + culture.Trim() + "Time");
        }

        private string CacheKeyWithCulture
        {
            get
            {
                return _eventTypeCacheKey + _cultureService.CurrentCultureID;
            }
        }
    }
}
