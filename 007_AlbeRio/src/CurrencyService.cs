/*
 * Serves currency names and view models per culture from the versioned cache, keyed by the
 * constant plus the current culture ID, and falls back to CurrencyRepository on a miss. Names can
 * be filtered by search text. RefreshCache clears one culture's entries and writes a ticks stamp,
 * which GetLastTime reports with the version prefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlveNia.Models.CurrencyModels;
using AlveNia.Repository;

namespace AlbeRio
{
    public class CurrencyService
    {
        const string _currencyCacheKey = "currencyCacheKey";
        private readonly CurrencyRepository _currencyRepository;
        private readonly CultureService _cultureService;
        private readonly CacheService _cacheService;

        public CurrencyService()
        {
            _currencyRepository = new CurrencyRepository();
            _cultureService = new CultureService();
            _cacheService = new CacheService();
        }

        public List<KeyValuePair<long, string>> GetCurrencyNames(string searchText = null)
        {
            List<KeyValuePair<long, string>> currencyTypes = _cacheService.Get<List<KeyValuePair<long, string>>>(CacheKeyWithCulture);

            // On a miss, the repository list is returned without being written to the cache here.
            if (currencyTypes == null || currencyTypes.Count == 0)
            {
                currencyTypes = _currencyRepository.GetCurrencyNames();
            }

            // A null or blank searchText, which is the default, returns the whole list; otherwise
            // the match is a trimmed, case-insensitive substring test.
            if (!String.IsNullOrWhiteSpace(searchText))
            {
                currencyTypes = currencyTypes.Where(x => x.Value.Trim().ToLower().Contains(searchText.ToLower().Trim())).ToList();
            }

            return currencyTypes;
        }

        public List<CurrencyViewModel> GetCurrencyModels()
        {
            List<CurrencyViewModel> currencyTypeModels = _cacheService.Get<List<CurrencyViewModel>>(CacheKeyWithCulture + "Model");

            // An empty cached list counts as a miss and is reloaded.
            if (currencyTypeModels == null || currencyTypeModels.Count == 0)
            {
                currencyTypeModels = _currencyRepository.GetCurrencyModels();
                _cacheService.Set(CacheKeyWithCulture + "Model", currencyTypeModels, int.MaxValue);
            }

            return currencyTypeModels;
        }

        /// <summary>
        /// Clears the names key and the "Model" entry for this culture.
        /// </summary>
        public void RefreshCache(string culture)
        {
            _cacheService.Remove(_currencyCacheKey + culture.Trim());
            _cacheService.Remove(_currencyCacheKey + culture.Trim() + "Model");
            // The stamp is written after the removals, under the same version prefix that
            // GetLastTime reads.
            _cacheService.Set(_currencyCacheKey + culture.Trim() + "Time", DateTime.Now.Ticks.ToString(), int.MaxValue);
        }

        public string GetLastTime(string culture)
        {
            return _cacheService.AppCacheVersion + _cacheService.Get<string>(_currencyCacheKey + culture.Trim() + "Time");
        }

        /// <summary>
        /// Evaluated on each access, so the culture passed to RefreshCache must have the same form
        /// as CurrentCultureID to hit these keys.
        /// </summary>
        private string CacheKeyWithCulture
        {
            get
            {
                return _currencyCacheKey + _cultureService.CurrentCultureID;
            }
        }
    }
}
