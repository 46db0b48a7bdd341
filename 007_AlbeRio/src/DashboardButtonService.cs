/*
 * Serves dashboard button view models for the current culture from the versioned cache, loading
 * them from DashboardButtonRepository when the entry is missing or empty.
 */
using System;
using System.Collections.Generic;
using AlveNia.Models.DashboardButtonModels;
using AlveNia.Repository;

namespace AlbeRio
{
    public class DashboardButtonService
    {
        const string _dashboardButtonCacheKey = "dashboardButtonCacheKey";
        private readonly DashboardButtonRepository _dashboardButtonRepository;
        private readonly CultureService _cultureService;
        private readonly CacheService _cacheService;

        public DashboardButtonService()
        {
            _dashboardButtonRepository = new DashboardButtonRepository();
            _cultureService = new CultureService();
            _cacheService = new CacheService();
        }

        /// <summary>
        /// Built from the current culture at call time, so RefreshCache, which takes no culture
        /// argument, clears only the entry for that culture.
        /// </summary>
        private string CacheKeyWithCulture
        {
            get
            {
                return _dashboardButtonCacheKey + _cultureService.CurrentCultureID;
            }
        }

        public List<DashboardButtonViewModel> GetDashboardButtonModels()
        {
            List<DashboardButtonViewModel> grandParams = _cacheService.Get<List<DashboardButtonViewModel>>(CacheKeyWithCulture + "Models");

            // An empty list is treated as a miss and reloaded.
            if (grandParams == null || grandParams.Count == 0)
            {
                grandParams = _dashboardButtonRepository.GetDashboardButtonModels();
                _cacheService.Set(CacheKeyWithCulture + "Models", grandParams, int.MaxValue);
            }
            return grandParams;
        }

        public void RefreshCache()
        {
            _cacheService.Remove(CacheKeyWithCulture + "Models");
            // The stamp key ends in ModelsTime; no method in this class reads it back.
            _cacheService.Set(CacheKeyWithCulture + "ModelsTime", DateTime.Now.Ticks.ToString(), int.MaxValue);
        }
    }
}
