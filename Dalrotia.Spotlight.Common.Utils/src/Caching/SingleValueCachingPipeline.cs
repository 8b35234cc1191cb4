/*
 * Caches one value per T through an ISingleValueCache. Writes are serialised with a semaphore from
 * ICacheSemaphoreStorage, keyed by T's full name and the cache's runtime type. Every write goes
 * through UpdateCache, so a factory result of Some is stored and None clears the cache.
 * CreateAndAdd always runs the factory under the lock. GetOrUpdate reads first and takes the lock
 * only when the value is missing or the predicate asks for a refresh.
 */
using Dalrotia.Functional;
using System;
using System.Threading.Tasks;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Caching
{
    [ExportEx(typeof(ISingleValueCachingPipeline<>), IfAlreadyExported.AppendNotKeyed)]
    internal sealed class SingleValueCachingPipeline<T> : ISingleValueCachingPipeline<T>
    {
        private readonly ISingleValueCache<T> _cache;
        private readonly ICacheSemaphoreStorage _cacheSemaphoreStorage;
        private readonly Type _cacheType;
        /// <summary>
        /// This key is the same for every instance with one T, so pipelines over the same cache
        /// type share one lock.
        /// </summary>
        private readonly string _cacheKey = typeof(T).FullName;

        public SingleValueCachingPipeline(ISingleValueCache<T> cache, ICacheSemaphoreStorage cacheSemaphoreStorage)
        {
            _cache = cache;
            _cacheType = cache.GetType();
            _cacheSemaphoreStorage = cacheSemaphoreStorage;
        }

        public Maybe<T> CreateAndAdd(Func<Maybe<T>> valueFactory)
            => Locked(() => CreateAndAddInternal(valueFactory));

        public Task<Maybe<T>> CreateAndAddAsync(Func<Task<Maybe<T>>> valueFactory)
            => LockedAsync(() => CreateAndAddInternalAsync(valueFactory));

        /// <summary>
        /// Double-checked: the unlocked read returns a current value without locking. Otherwise the
        /// lock is taken and the cache is read again, because another caller may have refreshed it
        /// while this one waited. Only then does the factory run, with the current value or None.
        /// The value from the first read is discarded.
        /// </summary>
        public Maybe<T> GetOrUpdate(Func<T, bool> shouldUpdatePredicate, Func<Maybe<T>, Maybe<T>> valueFactory)
            => GetOrAddInternal(shouldUpdatePredicate, _ => Locked(() => GetOrAddInternal(shouldUpdatePredicate, val => CreateAndAddInternal(val, valueFactory))));

        public Task<Maybe<T>> GetOrUpdateAsync(Func<T, bool> shouldUpdatePredicate, Func<Maybe<T>, Task<Maybe<T>>> valueFactory)
            => GetOrAddInternalAsync(shouldUpdatePredicate, _ => LockedAsync(() => GetOrAddInternalAsync(shouldUpdatePredicate, val => CreateAndAddInternalAsync(val, valueFactory))));

        /// <summary>
        /// An empty cache passes None to the factory. A present value goes to the factory only if
        /// shouldUpdatePredicate returns true; otherwise it is returned as is.
        /// </summary>
        private Maybe<T> GetOrAddInternal(Func<T, bool> shouldUpdatePredicate, Func<Maybe<T>, Maybe<T>> valueFactory)
            => _cache.Get().Match(
                val => shouldUpdatePredicate(val) ? valueFactory(Maybe.Some(val)) : Maybe.Some(val),
                () => valueFactory(Maybe<T>.None)
            );

        private Task<Maybe<T>> GetOrAddInternalAsync(Func<T, bool> shouldUpdatePredicate, Func<Maybe<T>, Task<Maybe<T>>> valueFactory)
            => _cache.Get().Match(
                val => shouldUpdatePredicate(val) ? valueFactory(Maybe.Some(val)) : Task.FromResult(Maybe.Some(val)),
                () => valueFactory(Maybe<T>.None)
            );

        private async Task<Maybe<T>> CreateAndAddInternalAsync(Func<Task<Maybe<T>>> valueFactory)
        {
            var result = await valueFactory();
            UpdateCache(result);

            return result;
        }

        private async Task<Maybe<T>> CreateAndAddInternalAsync(Maybe<T> value, Func<Maybe<T>, Task<Maybe<T>>> valueFactory)
        {
            var result = await valueFactory(value);
            UpdateCache(result);

            return result;
        }

        private Maybe<T> CreateAndAddInternal(Func<Maybe<T>> valueFactory)
        {
            var result = valueFactory();
            UpdateCache(result);

            return result;
        }

        private Maybe<T> CreateAndAddInternal(Maybe<T> value, Func<Maybe<T>, Maybe<T>> valueFactory)
        {
            var result = valueFactory(value);
            UpdateCache(result);

            return result;
        }

        /// <summary>
        /// A None result from a factory empties the cache rather than leaving the old value in
        /// place.
        /// </summary>
        private void UpdateCache(Maybe<T> value)
            => value.Match(_cache.Put, _cache.Clear);

        private Maybe<T> Locked(Func<Maybe<T>> func)
            => _cacheSemaphoreStorage.GetFor(_cacheKey, _cacheType).WithLock(func);

        private Task<Maybe<T>> LockedAsync(Func<Task<Maybe<T>>> func)
            => _cacheSemaphoreStorage.GetFor(_cacheKey, _cacheType).WithLockAsync(func);
    }
}
