using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Interface.Extensions
{
    public static class ReadOnlyDictionaryExtensions
    {
        public static TValue GetValueOrDefault<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dictionary, TKey key, TValue defaultValue = default)
            => dictionary.TryGetValue(key, out var value) ? value : defaultValue;

        /// <summary>
        /// A writable copy of the entries.
        /// </summary>
        public static Dictionary<TKey, TValue> ToDictionary<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> dictionary)
            => System.Linq.Enumerable.ToDictionary(dictionary, entry => entry.Key, entry => entry.Value);
    }
}
