/*
 * Stacks one CachingPipeline per supplied cache into a single pipeline, so a request passes
 * through every cache in the given order before the caller's value factory runs. The constructor
 * builds five delegate chains, one per public operation. Each chain wraps a cache's pipeline
 * around the chain built so far: each layer's factory calls the next layer inward, and the
 * innermost default simply invokes the caller's factory. A stale value seen by a layer is passed
 * inward, combined through ValueOrMaybe with any stale value from outer layers. The public methods
 * start each chain with no stale value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Timer;

namespace Dalrotia.Spotlight.Common.Utils.Caching
{
    public class ChainedCachingPipeline<T> : ICachingPipeline<T>
    {
        public ChainedCachingPipeline(ICacheSemaphoreStorage cacheSemaphoreStorage, IEnumerable<ICache> caches, IClock clock, ICacheExpirationPolicy<T> expirationPolicy = null)
        {
            // Reversing means the last cache is wrapped first and the first cache ends up
            // outermost. For caches A, B, a call enters A's pipeline, whose factory enters B's,
            // whose factory runs the caller's. With no caches the field defaults remain, and each
            // call just runs the factory with no stale value.
            foreach (var cache in caches.Reverse())
            {
                var pipeline = new CachingPipeline<T>(cache, cacheSemaphoreStorage, clock, expirationPolicy);

                // Copying the current delegates into locals is required: a lambda that read the
                // field would see its final, outermost value at call time and would call itself
                // forever.
                var innerGetter = _syncNonUpdatingGetter;
                var innerSecondGetter = _syncGetter;
                var innerSetter = _syncSetter;
                var innerAsyncGetter = _asyncGetter;
                var innerAsyncSetter = _asyncSetter;

                _syncNonUpdatingGetter = (key, staleValue, valueFactory) =>
                    pipeline.GetNonUpdating(key, staleValueInner => innerGetter(key, staleValueInner.ValueOrMaybe(staleValue), valueFactory));
                
                _syncGetter = (key, staleValue, valueFactory) =>
                    pipeline.GetOrUpdate(key, staleValueInner => innerSecondGetter(key, staleValueInner.ValueOrMaybe(staleValue), valueFactory));
                
                _syncSetter = (key, staleValue, valueFactory) =>
                    pipeline.CreateAndAdd(key, staleValueInner => innerSetter(key, staleValueInner.ValueOrMaybe(staleValue), valueFactory));

                _asyncGetter = (key, staleValue, valueFactory) =>
                    pipeline.GetOrUpdateAsync(key, staleValueInner => innerAsyncGetter(key, staleValueInner.ValueOrMaybe(staleValue), valueFactory));

                _asyncSetter = (key, staleValue, valueFactory) =>
                    pipeline.CreateAndAddAsync(key, staleValueInner => innerAsyncSetter(key, staleValueInner.ValueOrMaybe(staleValue), valueFactory));
            }
        }

        public Maybe<T> CreateAndAdd(ICacheKey key, ValueFactory<T> valueFactory)
            => _syncSetter(key, Maybe.None, valueFactory);

        public Task<Maybe<T>> CreateAndAddAsync(ICacheKey key, AsyncValueFactory<T> valueFactory)
            => _asyncSetter(key, Maybe.None, valueFactory);

        public Maybe<T> GetNonUpdating(ICacheKey key, ValueFactory<T> valueFactory)
            => _syncNonUpdatingGetter(key, Maybe.None, valueFactory);

        public Maybe<T> GetOrUpdate(ICacheKey key, ValueFactory<T> valueFactory)
            => _syncGetter(key, Maybe.None, valueFactory);

        public Task<Maybe<T>> GetOrUpdateAsync(ICacheKey key, AsyncValueFactory<T> valueFactory)
            => _asyncGetter(key, Maybe.None, valueFactory);

        /// <summary>
        /// Field initializers run before the constructor body, so these defaults become the
        /// innermost step of every chain.
        /// </summary>
        private readonly Func<ICacheKey, Maybe<T>, ValueFactory<T>, Maybe<T>> _syncNonUpdatingGetter = (key, staleValue, valueFactory) => valueFactory(staleValue);
        private readonly Func<ICacheKey, Maybe<T>, ValueFactory<T>, Maybe<T>> _syncGetter = (key, staleValue, valueFactory) => valueFactory(staleValue);
        private readonly Func<ICacheKey, Maybe<T>, ValueFactory<T>, Maybe<T>> _syncSetter = (key, staleValue, valueFactory) => valueFactory(staleValue);

        private readonly Func<ICacheKey, Maybe<T>, AsyncValueFactory<T>, Task<Maybe<T>>> _asyncGetter = (key, staleValue, valueFactory) => valueFactory(staleValue);
        private readonly Func<ICacheKey, Maybe<T>, AsyncValueFactory<T>, Task<Maybe<T>>> _asyncSetter = (key, staleValue, valueFactory) => valueFactory(staleValue);
    }
}
