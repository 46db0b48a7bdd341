/*
 * Returns role data in three shapes: names, view models and DTOs. Each shape is cached under the
 * role key, the current culture ID and a suffix, and is loaded from the repository on a miss.
 * Reads always use the current culture, but RefreshCache and GetLastTime take the culture as an
 * argument. The trimmed argument must therefore match the text of CurrentCultureID, or the
 * removals miss the keys that reads use.
 */
using BelneVio;
using AlveNia.Models.RolesModels;
using AlveNia.Repository;
using System.Collections.Generic;
using AlveNia;
using System.Linq;
using System;

namespace AlbeRio
{
    public class RoleService
    {
        private const string _roleCacheKey = "roleCacheKey";

        private readonly RoleRepository _roleRepository;
        private readonly CultureService _cultureService;
        private readonly CacheService _cacheService;

        public RoleService()
        {
            _roleRepository = new RoleRepository();
            _cultureService = new CultureService();
            _cacheService = new CacheService();
        }


        public List<KeyValuePair<long, string>> GetRoleNames(string searchText)
        {
            var model = _cacheService.Get<List<KeyValuePair<long, string>>>(this.CacheKeyWithCulture + "Names");
            // An empty cached list counts as a miss, so an empty role list is fetched from the
            // repository on every call.
            if (model == null || model.Count == 0)
            {
                model = _roleRepository.GetRoleNames();
                _cacheService.Set(CacheKeyWithCulture + "Names", model, Int32.MaxValue);
            }

            if (!string.IsNullOrWhiteSpace(searchText))
            {
                // Filtering is a trimmed, case-insensitive substring match whose result is a new
                // list, so the cached list itself is not narrowed.
                model = model.Where(x => x.Value.Trim().ToLower().Contains(searchText.ToLower().Trim())).ToList();
            }
            return model;

        }

        public List<KeyValuePair<long, string>> GetRoleNames(bool isLimited,string searchText)
        {
            var model = GetRoleModels();
            if (isLimited)
            {
                // Limited callers see only roles whose CanEdit is false.
                model = model.Where(x => !x.CanEdit).ToList();
            }
            if (!string.IsNullOrWhiteSpace(searchText))
            {
                model = model.Where(x => x.ShortDescription.Trim().ToLower().Contains(searchText.ToLower().Trim())).ToList();
            }
            // Each remaining role becomes a pair of its ID and ShortDescription, e.g. {ID 3,
            // ShortDescription "Admin"} becomes (3, "Admin").
            var returnModel = model.Select(x => new KeyValuePair<long, string>(x.ID, x.ShortDescription)).ToList();
            return returnModel;
        }
        public List<RoleViewModel> GetRoleModels()
        {
            var model = _cacheService.Get<List<RoleViewModel>>(this.CacheKeyWithCulture + "Models");
            if (model == null || model.Count == 0)
            {
                model = _roleRepository.GetRoleModels();
                _cacheService.Set(CacheKeyWithCulture + "Models", model, Int32.MaxValue);
            }

            return model;
        }

        public RoleDto GetRoleDTOs(long ID)
        {
            var dtos = _cacheService.Get<List<RoleDto>>(this.CacheKeyWithCulture + "DTOs");
            if (dtos == null || dtos.Count==0)
            {
                dtos = _roleRepository.GetRoleDTOs();
                _cacheService.Set(CacheKeyWithCulture + "DTOs", dtos, Int32.MaxValue);
            }

            // Returns null when no cached DTO has the given ID.
            var foundDTO = dtos.FirstOrDefault(x => x.ID == ID);
            return foundDTO;
        }

        /// <summary>
        /// Rebuilt on every read, so keys follow whichever culture is current at call time.
        /// </summary>
        private string CacheKeyWithCulture
        {
            get
            {
                return _roleCacheKey + _cultureService.CurrentCultureID;
            }
        }

        public void RefreshCache(string culture)
        {
            _cacheService.Remove(_roleCacheKey + culture.Trim() + "Names");
            _cacheService.Remove(_roleCacheKey + culture.Trim() + "Models");
            _cacheService.Remove(_roleCacheKey + culture.Trim() + "DTOs");
            _cacheService.Set(_roleCacheKey + culture.Trim() + "Time", DateTime.Now.Ticks.ToString(), Int32.MaxValue);
        }
        public string GetLastTime(string culture)
        {
            return _cacheService.AppCacheVersion + _cacheService.Get<string>(_roleCacheKey + culture.Trim() + "Time");
        }
    }
}
