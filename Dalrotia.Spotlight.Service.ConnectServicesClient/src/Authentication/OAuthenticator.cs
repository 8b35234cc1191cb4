/*
 * Obtains a permanent OAuth token and retries until one is returned; the loop has no other normal
 * exit. Each attempt invalidates the cache entries that depend on the token, builds an
 * authentication strategy from the current token container and asks it for a token. A success
 * resets the backoff. Each failure adjusts the container according to the exception type, then
 * waits on the backoff awaiter before the next attempt.
 */
using System;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Exceptions;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Strategies;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Configuration;
using Dalrotia.Spotlight.Service.Core.Caching;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication
{
    [ExportEx(typeof(IOAuthenticator))]
    internal class OAuthenticator : IOAuthenticator
    {
        private readonly IAuthenticationStrategyFactory _strategyFactory;
        private readonly ICacheInvalidator _cacheInvalidator;
        private readonly IDelayAwaiter _delayAwaiter;
        
        private readonly ILogger _logger = LoggerFactory.GetLogger<OAuthenticator>();
        
        public OAuthenticator(IAuthenticationStrategyFactory strategyFactory, IWebRequestDelayFactory delayAwaiterFactory, 
                              ICacheInvalidator cacheInvalidator)
        {
            _strategyFactory = strategyFactory;
            _cacheInvalidator = cacheInvalidator;
            // One awaiter is kept for the life of this instance, so the delay grows across
            // consecutive failed attempts until a success resets it.
            _delayAwaiter = delayAwaiterFactory.CreateAwaiter();
        }

        public async Task<OAuthToken> GetTokenAsync(OAuthTokenContainer currentTokenContainer)
        {
            while (true)
            {
                // This call is outside the try, so an exception here leaves the loop and reaches
                // the caller.
                _cacheInvalidator.InvalidateTokenDependentKeys();
                
                try
                {
                    var authStrategy = _strategyFactory.Create(currentTokenContainer);
                    var token = await authStrategy.GetPermanentTokenAsync();
                    _delayAwaiter.Reset();
                    return token;
                }
                catch (InvalidCustomLoginTokenException e)
                {
                    _logger.Warning(e, "Failed to authenticate due to invalid custom login token");
                }
                catch (InvalidRefreshTokenException e)
                {
                    _logger.Warning(e, "Failed to authenticate due to invalid refresh token");
                    // The next attempt then builds its strategy from a null container.
                    currentTokenContainer = null;
                }
                catch (OAuthException)
                {
                    _logger.Information("Failed to authenticate due to invalid OAuth token");
                    // A container that can be refreshed is marked expired for the next attempt;
                    // any other container is dropped. The two earlier catch clauses are tried
                    // first, so their exceptions never reach this branch.
                    currentTokenContainer = currentTokenContainer?.CanBeRefreshed() == true ? currentTokenContainer.AsExpired() : null;
                }
                catch (Exception e)
                {
                    _logger.Error(e, "Failed to authenticate");
                }

                await _delayAwaiter.DelayAsync();
            }
        }
    }
}
