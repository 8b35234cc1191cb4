/*
 * Supplies OAuth tokens from a single-value cache and publishes token changes to subscribers. A
 * new token is fetched through the authenticator only when the update condition asks for one.
 * Tokens arrive from two sources. Tokens from the ACNS feed are written straight into the cache by
 * UpdateToken. Tokens fetched in GetTokenAsync are pushed into an internal subject. Both sources
 * merge into one shared, throttled, de-duplicated feed. MarkAsExpired expires the cached container
 * only if it still holds the given token, and then starts a background GetTokenAsync to replace
 * it.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Caching;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Validation;
using Dalrotia.Spotlight.Service.Core.Caching;
using DryIocAttributes;
using Serilog;
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication
{
    [ExportEx(typeof(IOAuthTokenProvider))]
    [ExportEx(typeof(IOAuthTokenFeed))]
    internal sealed class OAuthTokenProvider : IOAuthTokenProvider, IOAuthTokenFeed
    {
        private readonly Subject<OAuthToken> _internalUpdates = new Subject<OAuthToken>();
        private readonly ILogger _logger = LoggerFactory.GetLogger<OAuthTokenProvider>();

        private readonly IOAuthenticator _authenticator;
        private readonly ISingleValueCachingPipeline<OAuthTokenContainer> _cachingPipeline;
        private readonly IEqualityComparer<OAuthToken> _tokenEqualityComparer;
        private readonly ITokenUpdateCondition _tokenUpdateCondition;
        private readonly IClock _clock;
        private readonly ICacheInvalidator _cacheInvalidator;
        private readonly ITaskRunner _taskRunner;
        private readonly IObservable<OAuthToken> _feed;
        private readonly IDisposable _acnsUpdates;

        public OAuthTokenProvider(IOAuthenticator authenticator, IAcnsTokensFeed acnsTokensFeed, ISingleValueCachingPipeline<OAuthTokenContainer> cachingPipeline,
            ITokenUpdateCondition tokenUpdateCondition, IEqualityComparer<OAuthToken> tokenEqualityComparer, IClock clock, ICacheInvalidator cacheInvalidator, IScheduler scheduler, ITaskRunner taskRunner)
        {
            _authenticator = authenticator;
            _cachingPipeline = cachingPipeline;
            _tokenUpdateCondition = tokenUpdateCondition;
            _tokenEqualityComparer = tokenEqualityComparer;
            _clock = clock;
            _cacheInvalidator = cacheInvalidator;
            _taskRunner = taskRunner;
            // This subscription is separate from _feed, so ACNS tokens reach the cache even when
            // nobody observes the feed; Dispose ends it.
            _acnsUpdates = acnsTokensFeed.Subscribe(UpdateToken);
            // Sample keeps only the latest token in each 100 ms window, so a burst collapses to
            // one value. DistinctUntilChanged then drops a token equal to the previous one under
            // the injected comparer. Publish().RefCount() shares one upstream subscription while
            // at least one observer is attached.
            _feed = acnsTokensFeed
                .Merge(_internalUpdates)
                .Sample(TimeSpan.FromMilliseconds(100), scheduler)
                .DistinctUntilChanged(_tokenEqualityComparer)
                .Publish()
                .RefCount();
        }

        public IDisposable Subscribe(IObserver<OAuthToken> observer) => _feed.Subscribe(observer);

        public void Dispose()
        {
            _internalUpdates.Dispose();
            _acnsUpdates.Dispose();
        }

        public async Task<OAuthToken> GetTokenAsync()
        {
            // Set only when the update delegate runs, so only a newly fetched token is pushed to
            // the feed; a cache hit is returned without notifying anyone.
            var hasUpdated = false;
            var cachedContainer = await _cachingPipeline.GetOrUpdateAsync(
                cachedToken => _tokenUpdateCondition.ShouldUpdateToken(cachedToken),
                async cached => {
                    hasUpdated = true;
                    return await RequestTokenAsync(cached);
                });
            var token = cachedContainer.ValueOrThrow(() => new InvalidOperationException("Failed to get token")).Token;
            if (hasUpdated)
            {
                _internalUpdates.OnNext(token);
            }
            return token;
        }

        public void MarkAsExpired(OAuthToken token)
        {
            _logger.Debug("Marking the authentication token as expired");
            
            // Swaps in the expired copy only while the cache holds the same token, so reporting an
            // old token cannot expire a newer one.
            var result = _cachingPipeline.GetOrUpdate(
                cached => _tokenEqualityComparer.Equals(cached.Token, token),
                maybeContainer => maybeContainer.Select(cached => cached.AsExpired()));

            // An empty cache or a different token leaves nothing here, and no refresh is started.
            result = result.Where(c => _tokenEqualityComparer.Equals(c.Token, token));

            result.MatchSome(_ =>
            {
                // Not awaited, so MarkAsExpired returns before the replacement token arrives.
                GetToken();
            });
        }

        private void GetToken() => _taskRunner.StartOnThreadPoolThread(GetTokenAsync);

        private async Task<OAuthTokenContainer> RequestTokenAsync(Maybe<OAuthTokenContainer> currentToken)
        {
            var token = await _authenticator.GetTokenAsync(currentToken.ValueOrDefault());
            return WrapNewToken(token);
        }

        private void UpdateToken(OAuthToken newToken)
        {
            // Acts only when the pushed token differs from the cached one; an equal token leaves
            // the cache and token-dependent entries untouched.
            _cachingPipeline.GetOrUpdate(
                container => !_tokenEqualityComparer.Equals(container.Token, newToken),
                currentContainer => {
                _cacheInvalidator.InvalidateTokenDependentKeys();
                return WrapNewToken(newToken);
            });
        }

        private OAuthTokenContainer WrapNewToken(OAuthToken token) => new OAuthTokenContainer(token, CalculateExpirationDate(token));

        /// <summary>
        /// A lifetime of zero or less means the token never expires; otherwise ExpiresIn 3600 read
        /// at 12:00 UTC gives 13:00 UTC.
        /// </summary>
        private DateTime CalculateExpirationDate(OAuthToken token) => token.ExpiresIn <= 0 ? DateTime.MaxValue : _clock.UtcNow.AddSeconds(token.ExpiresIn);
    }
}
