/*
 * Serves user name lists and user DTO lists from a cache, loading each from the repository on a
 * miss and storing it with int.MaxValue as the lifetime argument. RefreshCache removes both cached
 * lists so the next read reloads them, and stores a tick stamp that GetLastTime appends to the
 * cache's AppCacheVersion, so that string changes on each refresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlveNia;
using AlveNia.Models;
using AlveNia.Repository;

namespace AlbeRio
{
    public class UserService
    {
        public const string _userCacheKey = "_userKey";
        public const string _userCacheKeyTime = "_userKeyTime";
        private readonly UserRepository _userRepository;
        private readonly CacheService _cacheService;

        public UserService()
        {
            _userRepository = new UserRepository();
            _cacheService = new CacheService();
        }

        #region Public methods
        /// <summary>
        /// Gets the user names with parameters.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns></returns>
        public List<KeyValuePair<long,string>> GetUserNamesWithParams(string name)
        {
            List<KeyValuePair<long, string>> items = GetUserNames();
            if (name != null)
            {
                // Lowercasing both sides makes this a case-insensitive substring match; a null
                // name returns the full list, and an empty string keeps every entry because
                // Contains("") is true.
                return items.Where(x => x.Value.ToLower().Contains(name.ToLower())).ToList();
            }
            return items;
        }

        /// <summary>
        /// Gets the user names.
        /// </summary>
        /// <returns></returns>
        public List<KeyValuePair<long, string>> GetUserNames()
        {
            var items = _cacheService.Get<List<KeyValuePair<long, string>>>(_userCacheKey);
            // An empty cached list counts as a miss, so an empty repository result is fetched
            // again on every call.
            if (items == null || items.Count == 0)
            {
                items = _userRepository.GetUserNames();
                _cacheService.Set(_userCacheKey, items, int.MaxValue);
            }
            return items;
        }

        /// <summary>
        /// Gets the user DTOs.
        /// </summary>
        /// <returns></returns>
        public List<UserDto> GetUserDtos()
        {
            // The DTO list uses its own literal key, which RefreshCache must remove by the same
            // literal to force a reload.
            var items = _cacheService.Get<List<UserDto>>("_userKeyDTOs");
            if (items == null || items.Count == 0)
            {
                items = _userRepository.GetUserDtos();
                _cacheService.Set("_userKeyDTOs", items, int.MaxValue);
            }
            return items;
        }


        /// <summary>
        /// Refreshes the cache.
        /// </summary>
        public void RefreshCache()
        {
            _cacheService.Remove(_userCacheKey);
            _cacheService.Remove("_userKeyDTOs");
            _cacheService.Set(_userCacheKeyTime, DateTime.Now.Ticks.ToString(), int.MaxValue);
        }

        /// <summary>
        /// Gets the last time.
        /// </summary>
        /// <returns></returns>
        public string GetLastTime()
        {
            return _cacheService.AppCacheVersion + _cacheService.Get<string>(_userCacheKeyTime);
        }
        #endregion
    }
}
