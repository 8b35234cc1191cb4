/*
 * Tells the caching pipeline when a new token must be fetched.
 */
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Configuration;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Validation
{
    [ExportEx(typeof(ITokenUpdateCondition))]
    internal class TokenUpdateCondition : ITokenUpdateCondition
    {
        private readonly IInvalidTokenCondition _invalidTokenCondition;
        private readonly ICustomLoginTokenStorage _customLoginTokenStorage;

        public TokenUpdateCondition(IInvalidTokenCondition invalidTokenCondition, ICustomLoginTokenStorage customLoginTokenStorage)
        {
            _invalidTokenCondition = invalidTokenCondition;
            _customLoginTokenStorage = customLoginTokenStorage;
        }
        /// <summary>
        /// A pending custom login token forces an update even while the cached token is valid, so
        /// the custom login exchange runs on the next request.
        /// </summary>
        public bool ShouldUpdateToken(OAuthTokenContainer tokenContainer) => _invalidTokenCondition.IsInvalidToken(tokenContainer) || _customLoginTokenStorage.IsTokenAvailable;
    }
}
