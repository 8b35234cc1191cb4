using System;
using System.Linq.Expressions;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Caching.Implementation;

namespace Dalrotia.Spotlight.Common.Utils.Caching
{
    /// <summary>
    /// One cache layer: entries keep their write time and optional expiry.
    /// </summary>
    public interface ICache
    {
        /// <summary>
        /// None when the key is missing or its entry has expired.
        /// </summary>
        Maybe<T> Get<T>(string key);

        /// <summary>
        /// The stored entry even when it has expired.
        /// </summary>
        Maybe<CacheObject<T>> GetRawValue<T>(string key);

        void Put<T>(string key, T value, TimeSpan? expirationTimeout = null);

        void Clear(string key);

        void ClearMany(Expression<Func<string, bool>> keyPredicate);

        void ClearAll();
    }
}
