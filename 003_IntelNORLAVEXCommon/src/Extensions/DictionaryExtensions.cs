using System.Collections.Generic;

namespace Intel.NORLAVEX.Common.Extensions
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// The value stored under key, or def when there is none.
        /// </summary>
        public static TValue TryGetValueDef<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue def)
        {
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : def;
        }
    }
}
