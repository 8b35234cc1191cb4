using System.Threading.Tasks;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Common.Utils.Caching
{
    public interface ICachingPipeline<T>
    {
        /// <summary>
        /// Always runs the factory, with the current value (fresh or stale) as its argument, and
        /// stores what it returns.
        /// </summary>
        Maybe<T> CreateAndAdd(ICacheKey key, ValueFactory<T> valueFactory);

        Task<Maybe<T>> CreateAndAddAsync(ICacheKey key, AsyncValueFactory<T> valueFactory);

        /// <summary>
        /// A fresh value is returned as is; otherwise the factory's result is returned without
        /// being stored.
        /// </summary>
        Maybe<T> GetNonUpdating(ICacheKey key, ValueFactory<T> valueFactory);

        /// <summary>
        /// A fresh value is returned as is; otherwise the factory runs once (callers for the same
        /// key wait for it) and its result is stored.
        /// </summary>
        Maybe<T> GetOrUpdate(ICacheKey key, ValueFactory<T> valueFactory);

        Task<Maybe<T>> GetOrUpdateAsync(ICacheKey key, AsyncValueFactory<T> valueFactory);
    }
}
