/*
 * Obtains a new OAuth token by sending the refresh token captured at construction to the API. The
 * factory builds this strategy when a refreshable cached token has passed its expiration date.
 */
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi;
using Serilog;
using System;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Strategies
{
    internal class RefreshStrategy : IAuthenticationStrategy
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<RefreshStrategy>();

        private readonly IOAuthApiService _authApiService;
        private readonly string _refreshToken;

        public RefreshStrategy(IOAuthApiService authApiService, string refreshToken)
        {
            _authApiService = authApiService;
            _refreshToken = refreshToken;
        }

        public async Task<OAuthToken> GetPermanentTokenAsync()
        {
            _logger.Debug("Refreshing OAuthToken...");
            // Failures propagate unchanged; nothing here retries or falls back to another
            // strategy.
            var token = await _authApiService.GetRefreshTokenAsync(_refreshToken);
            _logger.Debug("Token refresh successful");
            return token;
        }
    }
}
