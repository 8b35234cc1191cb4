/*
 * Reads the persisted token without ever requesting or refreshing one. The stored token is
 * returned only while its container passes the invalid-token check; otherwise nothing is returned.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Caching;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Validation;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication
{
    [ExportEx(typeof(IReadOnlyOAuthTokenProvider))]
    internal class ReadOnlyOAuthTokenProvider : IReadOnlyOAuthTokenProvider
    {
        private readonly ISingleValueCache<OAuthTokenContainer> _tokenStorage;
        private readonly IInvalidTokenCondition _invalidTokenCondition;

        public ReadOnlyOAuthTokenProvider(ISingleValueCache<OAuthTokenContainer> tokenStorage, IInvalidTokenCondition invalidTokenCondition)
        {
            _tokenStorage = tokenStorage;
            _invalidTokenCondition = invalidTokenCondition;
        }

        /// <summary>
        /// A missing entry, a blank access token or a past expiration date all give None, so
        /// callers never receive a stale token.
        /// </summary>
        public Maybe<OAuthToken> GetToken() => _tokenStorage.Get()
                .Where(container => !_invalidTokenCondition.IsInvalidToken(container))
                .Select(container => container.Token);
    }
}
