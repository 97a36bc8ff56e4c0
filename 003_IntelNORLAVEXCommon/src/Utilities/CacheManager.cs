namespace Intel.NORLAVEX.Common.Utilities {
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;
    using System.Runtime.Caching;
    using Intel.NORLAVEX.Common.Extensions;
    using Intel.NORLAVEX.Common.Interfaces;

    /// <summary>
    /// FlyNORLAVEX Cached item implementation.
    /// </summary>
    public class CachedItem {
        #region properties
        /// <summary>
        /// Gets or sets CachedItem key.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets CachedItem value.
        /// </summary>
        public string Value { get; set; }
        #endregion
    }

    /// <summary>
    /// FlyNORLAVEX Cache Manager base implementation.
    /// </summary>
    public abstract class CacheManager : ICacheManager {
        #region settings
        /// <summary>
        /// List of cached item keys.
        /// </summary>
        protected static List<string> CacheKeys = new List<string>();

        /// <summary>
        /// Gets static instance of the default local MemoryCach for the process.
        /// </summary>
        private static MemoryCache Cache {
            // MemoryCache.Default is one store for the whole process. Every CacheManager subclass,
            // and any other code using the default cache, shares these entries, and CacheKeys is
            // static for the same reason.
            get {
                return MemoryCache.Default;
            }
        }

        #endregion
        #region public methods
        /// <summary>
        /// Gets cache value by specific key.
        /// </summary>
        /// <param name="key">Specific key to find.</param>
        /// <returns>Stored object value.</returns>
        public object GetFromCache(string key) {
            return GetItemFromCache(key);
        }

        /// <summary>
        /// Clears a cached item value by ke.
        /// </summary>
        /// <param name="key">Specific key to find.</param>
        public void ClearFromCache(string key) {
            RemoveItemFromCache(key);
        }

        /// <summary>
        /// Adds an item of type <see cref="object"/> to the cache.
        /// </summary>
        /// <param name="key">Cached item key.</param>
        /// <param name="value">Cached value of type <see cref="object"/>. FlyTDServices implementation uses. Serialized objects or string.</param>
        /// <param name="expirationDuration">(Optional) Expiration duration.</param>
        public void AddToCache(string key, object value, TimeSpan? expirationDuration = null) {
            // clear old item if by key.
            ClearFromCache(key);

            // now add item to cache.
            AddItemToCache(key, value, expirationDuration);
        }

        #endregion
        #region static methods
        /// <summary>
        /// Adds an item of type <see cref="object"/> to the cache.
        /// </summary>
        /// <param name="key">Cached item key.</param>
        /// <param name="value">Cached value of type <see cref="object"/>. FlyTDServices implementation uses. Serialized objects or string.</param>
        /// <param name="expirationDuration">(Optional) Expiration duration.</param>
        public static void AddItemToCache(string key, object value, TimeSpan? expirationDuration = null) {
            // A null key is ignored rather than passed to MemoryCache, which throws on it.
            if (key == null) {
                return;
            }

            if (Cache.Contains(key)) {
                var oldCached = Cache.GetCacheItem(key);
                Cache.Remove(key);

                // This is a reference comparison. Re-adding the same instance replaces the entry
                // without telling it that it left the cache. Only a different ICachableItem that
                // is being replaced gets RemovedFromCache.
                if (oldCached != null && oldCached.Value != value &&
                    oldCached.Value is ICachableItem) {
                    (oldCached.Value as ICachableItem).RemovedFromCache();
                }
            }

            CacheItemPolicy policy = null;

            // Without a duration the policy stays null, so the entry has no expiry and no removal
            // callback. With one, the entry expires at an absolute local time: two hours added at
            // 10:00 expires at 12:00. ItemRemoved then drops its key.
            if (expirationDuration != null) {
                policy = new CacheItemPolicy() {
                    AbsoluteExpiration = new DateTimeOffset(DateTime.Now.Add(expirationDuration.Value)),
                    RemovedCallback = new CacheEntryRemovedCallback(ItemRemoved)
                };
            }

            // MemoryCache rejects null values, so a null is not stored. Any earlier entry under
            // the key was already removed above, so adding null acts as a removal.
            if (value != null) {
                Cache.Add(key, value, policy);

                CacheKeys.Add(key);
            }
        }

        /// <summary>
        /// Gets an item of type <see cref="object"/> to the cache.
        /// </summary>
        /// <param name="key">Cached item key.</param>
        /// <returns>Cached value of type <see cref="object"/>. FlyTDServices implementation uses. Serialized objects or string.</returns>
        public static object GetItemFromCache(string key) {
            if (Cache.Contains(key)) {
                return Cache.Get(key);
            }

            return null;
        }

        /// <summary>
        /// Gets a readonly <see cref="List{CachedItem}"/> of FlyTDServices cache.
        /// </summary>
        /// <returns>Cached value of type <see cref="object"/>. FlyTDServices implementation uses. Serialized objects or string.</returns>
        public static List<CachedItem> GetCachedItemList() {
            // Keys whose entries have already expired or been evicted are skipped. Values appear
            // as their ToString text.
            List<CachedItem> items = CacheKeys.Where(key => Cache.Contains(key)).
                Select(key => new CachedItem() {
                    Key = key,
                    Value = GetItemFromCache(key).ToString()
                }).ToList();

            return items;
        }

        /// <summary>
        /// Clears FlyTDSerice cache.
        /// </summary>
        public static void ClearCache() {
            // The list is copied first because RemoveItemFromCache removes from CacheKeys, and
            // changing a list while enumerating it throws. Only tracked keys are cleared; other
            // entries in the default cache stay.
            var keys = CacheKeys.ToList();

            keys.Apply(key => RemoveItemFromCache(key));
        }

        /// <summary>
        /// Removes an item of type <see cref="object"/> from the cache.
        /// </summary>
        /// <param name="key">Cached item key.</param>
        public static void RemoveItemFromCache(string key) {
            if (Cache.Contains(key)) {
                var cachedItem = Cache.Get(key);
                Cache.Remove(key);

                if (cachedItem is ICachableItem) {
                    (cachedItem as ICachableItem).RemovedFromCache();
                }
            }

            if (CacheKeys.Contains(key)) {
                CacheKeys.Remove(key);
            }
        }

        /// <summary>
        /// Gets a <see cref="TimeSpan"/> value from a config file setting value.
        /// </summary>
        /// <param name="appSettingKey">A App.config file settings key.</param>
        /// <param name="defaultHours">Default expiration duration for the cache.</param>
        /// <returns><see cref="TimeSpan"/> expiration duration.</returns>
        public static TimeSpan GetCacheExpirationHours(string appSettingKey, int defaultHours) {
            string rule = ConfigurationManager.AppSettings[appSettingKey];

            // A missing or non-numeric setting falls back to defaultHours. A numeric value is read
            // as whole hours, so "6" gives a six-hour span.
            if (rule != null && rule.IsNumeric()) {
                int hours = rule.ToInteger();

                return new TimeSpan(hours, 0, 0);
            } else {
                return new TimeSpan(defaultHours, 0, 0);
            }
        }

        #endregion
        #region private methods

        /// <summary>
        /// Removes the item from cache.
        /// </summary>
        /// <param name="args">The args.</param>
        private static void ItemRemoved(CacheEntryRemovedArguments args) {
            // Runs when an entry that was added with an expiration leaves the cache for any
            // reason, including expiry. It keeps CacheKeys in step with the cache.
            if (CacheKeys.Contains(args.CacheItem.Key)) {
                CacheKeys.Remove(args.CacheItem.Key);
            }

            // An explicit Remove is notified by the caller that removed it.
            if (args.RemovedReason != CacheEntryRemovedReason.Removed &&
                args.CacheItem.Value is ICachableItem) {
                (args.CacheItem.Value as ICachableItem).RemovedFromCache();
            }
        }
        #endregion
    }
}
