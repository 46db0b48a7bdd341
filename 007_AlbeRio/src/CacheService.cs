/*
 * Wraps the process-wide ASP.NET cache and prefixes every key with AppCacheVersion, which joins
 * the running assembly version to a restart stamp shared by all instances. Services pass plain
 * keys. A new stamp from RemoveStartingWith or RemoveAll makes every entry stored under the old
 * prefix unreachable through Get.
 */
using System;
using System.Collections;
using System.Web;
using System.Web.Caching;
using AlbeRio.Service;

namespace AlbeRio
{
    public class CacheService
    {
        private readonly AssemblyService _assemblyService;
        private static Cache _cache = HttpRuntime.Cache;

        public CacheService()
        {
            _assemblyService = new AssemblyService();
        }

        /// <summary>
        /// Static, so a stamp set through any instance changes the prefix for all of them; while it
        /// is null it adds nothing to the prefix.
        /// </summary>
        static string _LastAppRestarted;
        public string LastAppRestarted
        {
            get
            {
                return _LastAppRestarted;
            }
            set
            {
                _LastAppRestarted = value;
            }
        }

        public string AppCacheVersion
        {
            get
            {
                return _assemblyService.RunningVersion + LastAppRestarted;
            }
        }

        public void Set(string key, object objValue, int minutes)
        {
            // With minutes set to int.MaxValue, the absolute expiry lies thousands of years ahead.
            _cache.Insert(AppCacheVersion + key, objValue, null, DateTime.Now.AddMinutes(minutes), Cache.NoSlidingExpiration);
        }

        public T Get<T>(string key)
            where T : class
        {
            object info = null;

            try
            {
                // A value of another type becomes null through as, and exceptions are swallowed,
                // so callers treat null as a miss.
                info = _cache.Get(AppCacheVersion + key) as T;
            }
            catch (Exception)
            {
                info = null;
            }

            return (T)info;
        }

        public void Remove(string key)
        {
            _cache.Remove(AppCacheVersion + key);
        }

        public void RemoveStartingWith(string keyPrefix)
        {
            IDictionaryEnumerator enum1 = _cache.GetEnumerator();

            while (enum1.MoveNext())
            {
                // Matches keyPrefix anywhere in the stored key, and the stored key already begins
                // with the version prefix.
                if (((string)enum1.Key).IndexOf(keyPrefix) >= 0)
                {
                    Remove((string)enum1.Key);
                }
            }

            LastAppRestarted = DateTime.Now.Ticks.ToString();
        }

        public void RemoveAll()
        {
            IDictionaryEnumerator enum1 = _cache.GetEnumerator();

            while (enum1.MoveNext())
            {
                Remove((string)enum1.Key);
            }
            LastAppRestarted = DateTime.Now.Ticks.ToString();
        }
    }
}
