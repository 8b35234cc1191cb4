/*
 * Clears a key from every cache it holds, together with any keys the strategy reports as dependent
 * on it. The second entry point clears every key that does not depend on "/apps", and logs any
 * failure instead of throwing. The same strategy supplies both predicates, and each is reused
 * across all caches.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Caching;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.Caching
{
    public class CacheInvalidator : ICacheInvalidator
    {
        public CacheInvalidator(IEnumerable<ICache> caches, IDependentKeyInvalidationStrategy invalidationStrategy)
        {
            // ToArray enumerates the injected sequence once and keeps that array, so the same
            // caches are used for the object's lifetime.
            _caches = Guard.NotNull(caches, nameof(caches)).ToArray();
            _invalidationStrategy = invalidationStrategy;
        }

        public void Invalidate(ICacheKey key)
        {
            _logger.Debug("Invalidating cache for {Key}", key);

            // The predicate is built once, outside the loop, and applied to every cache. When the
            // strategy returns None, each cache loses only the exact key.
            var dependentKeysPredicate = _invalidationStrategy.GetDependentKeyPredicate(key);

            _caches.ForEach(
                cache =>
                {
                    cache.Clear(key.ToString());
                    dependentKeysPredicate.MatchSome(cache.ClearMany);
                });
        }

        public void InvalidateTokenDependentKeys()
        {
            try
            {
                // With ResourceInvalidationStrategy, the negated predicate keeps only keys
                // starting with "/apps/" or "/apps?". Every other key is cleared, including
                // "/apps" itself and empty keys.
                _invalidationStrategy.GetNegativeDependentKeyPredicate(new CacheKey("/apps"))
                    .MatchSome(
                        predicate =>
                        {
                            _logger.Debug("Invalidating cache on new token");

                            _caches.ForEach(cache => cache.ClearMany(predicate));
                        });
            }
            catch (System.Exception ex)
            {
                _logger.Error(ex, "Failed to invalidate token dependent keys");
            }
        }

        private readonly IDependentKeyInvalidationStrategy _invalidationStrategy;
        private readonly ICache[] _caches;
        private readonly ILogger _logger = LoggerFactory.GetLogger<CacheInvalidator>();
    }
}
