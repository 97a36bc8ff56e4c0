using System;

namespace Intel.NORLAVEX.Common.Interfaces
{
    /// <summary>
    /// The cache manager caches objects for easy retrieval later
    /// </summary>
    public interface ICacheManager
    {
        object GetFromCache(string key);
        void ClearFromCache(string key);
        /// <summary>
        /// A null expirationDuration leaves the item's lifetime to the implementation.
        /// </summary>
        void AddToCache(string key, object value, TimeSpan? expirationDuration = null);
    }
}
