/*
 * Serves item type and category entries for the current culture from a cache, loading them from
 * ItemTypeRepository on a miss. Models and names are cached separately under "itemTypeCacheKey" +
 * culture ID + "Models" or "Names". The read methods take the culture from CultureService through
 * CacheKeyWithCulture. RefreshCache takes the culture as an argument, removes both entries and
 * writes a ticks stamp under the "Time" key. GetLastTime returns that stamp after AppCacheVersion.
 * The filtering methods build new lists from the cached models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlveNia.Models;
using AlveNia.Repository;
using AlveNia.Models.ItemTypeModels;

namespace AlbeRio
{
    public class ItemTypeService
    {
        private const string _itemTypeCacheKey = "itemTypeCacheKey";

        readonly ItemTypeRepository _itemTypeRepository;
        readonly CultureService _cultureService;
        readonly CacheService _cacheService;

        public ItemTypeService()
        {
            _itemTypeRepository = new ItemTypeRepository();
            _cultureService = new CultureService();
            _cacheService = new CacheService();
        }
        /// <summary>
        /// 根据传递的参数获取合同类型数据
        /// </summary>
        public List<KeyValuePair<long, string>> GetItemTypeAndCategoryNamesWithParams(long categoryID, string searchText)
        {
            // categoryID filters by ParentContractTypeID only when it is above zero, so 0 or a
            // negative value returns entries from every category.
            List<KeyValuePair<long, string>> results = null;
            var allModel = GetItemTypeAndCategoryModels();
            if (categoryID > 0)
            {
                allModel = allModel.Where(x => x.ParentContractTypeID == categoryID && x.ParentContractTypeID.HasValue).ToList();
            }
            // Any non-null searchText filters, including an empty one. Both sides are trimmed and
            // lowercased. For example, "  Lease " becomes "lease" and matches a DescShort of "Long
            // Lease". Whitespace alone trims to "", which every DescShort contains, so it removes
            // nothing.
            if (searchText != null)
            {
                allModel = allModel.Where(x => x.DescShort.Trim().ToLower().Contains(searchText.ToLower().Trim())).ToList();
            }
            results = allModel.Select(x => new KeyValuePair<long, string>(x.ContractTypeID, x.DescShort)).ToList();
            return results;
        }

        //获取所有型合同类型和分类合同类型的KeyValue键值对
        public List<KeyValuePair<long, string>> GetItemTypeAndCategoryNames()
        {
            List<KeyValuePair<long, string>> keyValueList = _cacheService.Get<List<KeyValuePair<long, string>>>(CacheKeyWithCulture + "Names");
            // An empty cached list counts as a miss, the same as an absent entry, so an empty
            // result is reloaded on each call.
            if (keyValueList == null || keyValueList.Count == 0)
            {
                keyValueList = _itemTypeRepository.GetItemTypeAndCategoryNames();
                _cacheService.Set(CacheKeyWithCulture + "Names", keyValueList, int.MaxValue);
            }
            return keyValueList;
        }

        //获取所有型合同类型的model
        public List<ItemTypeViewModel> GetItemTypeModels()
        {
            List<ItemTypeViewModel> itemTypeViewModels = GetItemTypeAndCategoryModels();
            // Keeps only models that have a ParentContractTypeID and drops those without one.
            itemTypeViewModels = itemTypeViewModels.Where(x => x.ParentContractTypeID.HasValue).ToList();
            return itemTypeViewModels;
        }

        //获取所有型合同类型和分类合同类型的model
        public List<ItemTypeViewModel> GetItemTypeAndCategoryModels()
        {
            List<ItemTypeViewModel> itemTypeViewModels = _cacheService.Get<List<ItemTypeViewModel>>(CacheKeyWithCulture + "Models");
            if (itemTypeViewModels == null || itemTypeViewModels.Count == 0)
            {
                itemTypeViewModels = _itemTypeRepository.GetItemTypeAndCategoryModels();
                _cacheService.Set(CacheKeyWithCulture + "Models", itemTypeViewModels, int.MaxValue);
            }
            return itemTypeViewModels;
        }

        //刷新缓存
        public void RefreshCache(string culture)
        {
            // Keys come from the culture argument, so that culture's entries are cleared.
            _cacheService.Remove(_itemTypeCacheKey + culture + "Models");
            _cacheService.Remove(_itemTypeCacheKey + culture + "Names");
            // The stamp is stored as a string of DateTime ticks. A new value tells readers of
            // GetLastTime that this culture's entries changed.
            _cacheService.Set(_itemTypeCacheKey + culture + "Time", DateTime.Now.Ticks.ToString(), int.MaxValue);
        }

        public string GetLastTime(string culture)
        {
            return _cacheService.AppCacheVersion + _cacheService.Get<string>(_itemTypeCacheKey + culture + "Time");
        }

        string CacheKeyWithCulture
        {
            // For example, culture ID "2" gives the base key "itemTypeCacheKey2", so each culture
            // has its own Models and Names entries.
            get { return _itemTypeCacheKey + _cultureService.CurrentCultureID; }
        }
    }
}
