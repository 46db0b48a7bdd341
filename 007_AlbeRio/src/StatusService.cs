/*
 * Returns status names, status models and per-category status names through a cache. Keys are the
 * status key, the current culture ID and a suffix, and a miss loads from the repository.
 * RefreshCache clears the given culture's three kinds of entries, with the per-category ones
 * removed by prefix. It also stores a refresh time, which GetLastTime returns after the app cache
 * version.
 */
using BelneVio;
using AlveNia.Repository;
using AlveNia.Models.StatusModels;
using System.Collections.Generic;
using AlveNia;
using System.Linq;
using System;

namespace AlbeRio
{
    public class StatusService
    {
        private const string _statusCacheKey = "statusCacheKey";


        private readonly StatusRepository _statusesRepository;
        private readonly CultureService _cultureService;
        private readonly CacheService _cacheService;

        public StatusService()
        {
            _statusesRepository = new StatusRepository();
            _cultureService = new CultureService();
            _cacheService = new CacheService();
        }

        public List<KeyValuePair<long, string>> GetStatusNamesWithParams(long categoryID, string searchText)
        {

            var model = _cacheService.Get<List<KeyValuePair<long, string>>>(CacheKeyWithCulture +"ByCategory" + categoryID.ToString());
            // An empty cached list counts as a miss, so a category with no statuses is queried
            // again on every call.
            if (model == null || model.Count == 0)
            {
                model = _statusesRepository.GetStatusNamesWithParams(categoryID);
                _cacheService.Set(CacheKeyWithCulture + "ByCategory" + categoryID.ToString(), model, Int32.MaxValue);
            }

            if (!string.IsNullOrWhiteSpace(searchText))
            {
                // Search is a trimmed, case-insensitive substring match that builds a new list, so
                // the cached per-category list stays unfiltered.
                model = model.Where(x => x.Value.Trim().ToLower().Contains(searchText.ToLower().Trim())).ToList();
            }
            return model;

        }

        public List<KeyValuePair<long, string>> GetStatusNames()
        {
            // The full name list uses the culture key with no suffix.
            var model = _cacheService.Get<List<KeyValuePair<long, string>>>(this.CacheKeyWithCulture);
            if (model == null || model.Count==0)
            {
                model = _statusesRepository.GetStatusNames();
                _cacheService.Set(CacheKeyWithCulture, model, Int32.MaxValue);
            }
            return model;
        }

        public List<StatusViewModel> GetStatusModels()
        {
            var model = _cacheService.Get<List<StatusViewModel>>(this.CacheKeyWithCulture +"Model");
            if (model == null || model.Count == 0)
            {
                model = _statusesRepository.GetStatusModels();
                _cacheService.Set(CacheKeyWithCulture + "Model", model, Int32.MaxValue);
            }
            return model;
        }

        public void RefreshCache(string culture)
        {
            // The culture is used untrimmed, so it must match the text of CurrentCultureID exactly
            // for these removals to hit.
            _cacheService.Remove(_statusCacheKey + culture);
            _cacheService.Remove(_statusCacheKey + culture + "Model");
            _cacheService.RemoveStartingWith(_statusCacheKey + culture + "ByCategory");
            _cacheService.Set(_statusCacheKey + culture + "Time", DateTime.Now.Ticks.ToString(), Int32.MaxValue);
        }
        public string GetLastTime(string culture)
        {
            return _cacheService.AppCacheVersion+ _cacheService.Get<string>(_statusCacheKey + culture + "Time");
        }

        /// <summary>
        /// Rebuilt on every read, so keys follow the culture that is current at call time.
        /// </summary>
        private string CacheKeyWithCulture
        {
            get
            {
                return _statusCacheKey + _cultureService.CurrentCultureID;
            }
        }

    }
}
