/*
 * Registers a device that has no usable token. A temporary token is obtained first and used to
 * initialize the user and the device. That token is then exchanged for a permanent token, which
 * initializes the app instances. The steps run strictly in sequence, and a failure propagates
 * without undoing earlier steps.
 */
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Initialization;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Initialization.AppInstances;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi;
using Serilog;
using System;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Strategies
{
    internal class NewDeviceStrategy : IAuthenticationStrategy
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<NewDeviceStrategy>();

        private readonly IOAuthApiService _authApiService;
        private readonly IUserInfoInitializer _userInfoInitializer;
        private readonly IDeviceInfoInitializer _deviceInfoInitializer;
        private readonly IAppInstanceInitializer _appInstanceInitializer;

        public NewDeviceStrategy(IOAuthApiService authApiService, IUserInfoInitializer userInfoInitializer, IDeviceInfoInitializer deviceInfoInitializer, IAppInstanceInitializer appInstanceInitializer)
        {
            _authApiService = authApiService;
            _userInfoInitializer = userInfoInitializer;
            _deviceInfoInitializer = deviceInfoInitializer;
            _appInstanceInitializer = appInstanceInitializer;
        }

        public async Task<OAuthToken> GetPermanentTokenAsync()
        {
            _logger.Debug("Starting default authentication.");
            var tempToken = await _authApiService.GetTemporaryTokenAsync();
            _logger.Debug("Temporary authentication successful.");
            // User and device initialization must use the temporary token, since the permanent
            // token does not exist until the exchange below.
            await _userInfoInitializer.InitializeNewUserAsync(tempToken);
            await _deviceInfoInitializer.InitializeNewDeviceAsync(tempToken);
            var token = await _authApiService.GetPermanentTokenAsync(tempToken);
            // App instances are set up only after the exchange, with the same permanent token that
            // is returned.
            await _appInstanceInitializer.InitializeAppInstancesAsync(token);
            _logger.Debug("Authentication successful.");
            return token;
        }
    }
}
