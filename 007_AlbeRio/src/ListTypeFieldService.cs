/*
 * Serves the value list of a list-type field for the current culture. One cache entry per field,
 * under "listTypeFieldCacheKey" + FieldID, holds a dictionary from culture ID to that culture's
 * list. On a miss, only the current culture is loaded from ListTypeFieldRepository and added to
 * the dictionary. RefreshCache removes the whole entry and writes a ticks stamp under
 * "listTypeFieldCacheKeyTime" + ID. GetAllListTypeFieldWithCacheKey pairs every field ID with that
 * stamp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlveNia.Repository;

namespace AlbeRio
{
    public class ListTypeFieldService
    {
        private const string _listTypeFieldCacheKey = "listTypeFieldCacheKey";
        private const string _listTypeFieldCacheKeyTime = "listTypeFieldCacheKeyTime";

        readonly ListTypeFieldRepository _listTypeFieldRepository;
        readonly CacheService _cacheService;

        public ListTypeFieldService()
        {
            _listTypeFieldRepository = new ListTypeFieldRepository();
            _cacheService = new CacheService();
        }

        /// <summary>
        /// 获取某specialFieldID对应的ListTypeValue列表
        /// </summary>
        /// <param name="FieldID">specialFieldID</param>
        /// <param name="searchText">过滤与searchText相同的项</param>
        /// <param name="exactMatch">是否精确匹配</param>
        /// <returns>返回 List&lt;KeyValuePair&gt; </returns>
        public List<KeyValuePair<long, string>> GetFieldValueList(long FieldID, string searchText = null, bool exactMatch = false)
        {
            var cultureID = new CultureService().CurrentCultureID;
            Dictionary<string, List<KeyValuePair<long, string>>> cultureValues = _cacheService.Get<Dictionary<string, List<KeyValuePair<long, string>>>>(_listTypeFieldCacheKey + FieldID);
            List<KeyValuePair<long, string>> listTypeValues = null;
            // A miss covers four cases: no entry, no key for this culture, a null list, or an
            // empty list.
            if (cultureValues == null || !cultureValues.TryGetValue(cultureID, out listTypeValues) || listTypeValues == null || listTypeValues.Count == 0)
            {
                // The field's cache entry holds one list per culture, so all cultures are
                // cleared together when the field is refreshed.
                listTypeValues = _listTypeFieldRepository.GetFieldValueList(FieldID, cultureID);
                // The cached dictionary is copied instead of changed in place, and the copy is
                // stored back. For example, if field 12 already holds {"en": […]}, loading "zh"
                // stores a new dictionary holding both.
                cultureValues = cultureValues == null ? new Dictionary<string, List<KeyValuePair<long, string>>>() : new Dictionary<string, List<KeyValuePair<long, string>>>(cultureValues);
                cultureValues[cultureID] = listTypeValues;
                _cacheService.Set(_listTypeFieldCacheKey + FieldID, cultureValues, int.MaxValue);
            }
            //搜索
            if (!string.IsNullOrWhiteSpace(searchText))
            {
                // Items with a null Value are skipped. The text comparison ignores case by
                // lowercasing both sides.
                if (exactMatch)
                    listTypeValues = listTypeValues.Where(x => x.Value != null && x.Value.ToLower() == searchText.ToLower()).ToList();
                else
                    listTypeValues = listTypeValues.Where(x => x.Value != null && x.Value.ToLower().Contains(searchText.ToLower())).ToList();
            }

            return listTypeValues;
        }

        public List<KeyValuePair<long, string>> GetAllListTypeFieldWithCacheKey()
        {
            return _listTypeFieldRepository.GetAllListTypeField().Select(x => new KeyValuePair<long, string>(x, GetLastTime(x))).ToList();
        }

        public void RefreshCache(long ID)
        {
            _cacheService.Remove(_listTypeFieldCacheKey + ID);
            _cacheService.Set(_listTypeFieldCacheKeyTime + ID, DateTime.Now.Ticks.ToString(), int.MaxValue);
        }
        public string GetLastTime(long ID)
        {
            // Unlike the catalog and item type services, this returns the stamp alone, without
            // AppCacheVersion in front.
            return _cacheService.Get<string>(_listTypeFieldCacheKeyTime + ID);
        }
    }
}
