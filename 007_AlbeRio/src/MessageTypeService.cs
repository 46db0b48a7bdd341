/*
 * Returns message type names straight from the repository and keeps per-culture cache bookkeeping.
 * RefreshCache removes the culture's entry and stores a refresh time. GetLastTime reads that time
 * back, prefixed with the cache's application version.
 */
using BelneVio;
using AlveNia;
using AlveNia.Repository;
using System.Collections.Generic;
using System;

namespace AlbeRio
{
    public class MessageTypeService
    {
        private const string _messageTypeCacheKey = "messageTypeCacheKey";

        private readonly MessageTypeRepository _messageTypeRepository;
        private readonly CacheService _cacheService;
        public MessageTypeService()
        {
            _messageTypeRepository = new MessageTypeRepository();
            _cacheService = new CacheService();
        }

        public List<KeyValuePair<long, string>> GetMessageTypeNames()
        {
            return _messageTypeRepository.GetMessageTypeNames();
        }

        public void RefreshCache(string culture)
        {
            // The culture is trimmed in every key, so " en " and "en" reach the same entries.
            _cacheService.Remove(_messageTypeCacheKey + culture.Trim());
            _cacheService.Set(_messageTypeCacheKey + culture.Trim() + "Time", DateTime.Now.Ticks.ToString(), Int32.MaxValue);
        }
        public string GetLastTime(string culture)
        {
            // The result changes whenever RefreshCache runs again or AppCacheVersion changes.
            return _cacheService.AppCacheVersion + _cacheService.Get<string>(_messageTypeCacheKey + culture.Trim() + "Time");
        }
    }
}
