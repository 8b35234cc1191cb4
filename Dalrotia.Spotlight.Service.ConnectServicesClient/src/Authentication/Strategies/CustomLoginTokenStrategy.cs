/*
 * Exchanges a custom login token from storage for a permanent OAuth token, together with the
 * device ID and an optional existing token. The existing token comes from a delegate supplied by
 * the factory. On success the stored login token is cleared and the license status is marked as
 * not failed. On an OAuth failure the status and storage change only in some cases, and the
 * exception is rethrown.
 */
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Exceptions;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Initialization;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Configuration;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Licensing;
using Dalrotia.Spotlight.Service.Core.Devices.Common;
using Serilog;
using System;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Strategies
{
    internal class CustomLoginTokenStrategy : IAuthenticationStrategy
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<CustomLoginTokenStrategy>();

        private readonly IOAuthApiService _authApiService;
        private readonly IDeviceInformation _deviceInformation;
        private readonly IDeviceInfoInitializer _deviceInfoInitializer;
        private readonly ICustomLoginTokenStorage _customLoginTokenStorage;
        private readonly LicenseVerificationStatus _status;
        private readonly Func<Task<OAuthToken>> _existingTokenProvider;

        public CustomLoginTokenStrategy(IOAuthApiService authApiService, IDeviceInformation deviceInformation, IDeviceInfoInitializer deviceInfoInitializer, ICustomLoginTokenStorage customLoginTokenStorage, LicenseVerificationStatus status, Func<Task<OAuthToken>> existingTokenProvider)
        {
            _authApiService = authApiService;
            _deviceInformation = deviceInformation;
            _deviceInfoInitializer = deviceInfoInitializer;
            _customLoginTokenStorage = customLoginTokenStorage;
            _status = status;
            _existingTokenProvider = existingTokenProvider;
        }

        public async Task<OAuthToken> GetPermanentTokenAsync()
        {
            // Called outside the try, so a failure here, such as a failed refresh, leaves the
            // stored login token and the status unchanged.
            var existingToken = await _existingTokenProvider();
            try
            {
                _logger.Debug("Authenticating with custom login token. Existing token is {ExistingToken}", existingToken == null ? "null" : "not null");
                var loginToken = _customLoginTokenStorage.Get();
                var token = await _authApiService.GetPermanentTokenAsync(loginToken, _deviceInformation.DeviceId, existingToken);
                _logger.Debug("Received oauth token for custom login token successfully.");
                // The device record is updated with the newly issued token only when there was no
                // existing token.
                if (existingToken == null)
                {
                    await _deviceInfoInitializer.UpdateExistingDeviceAsync(token);
                }
                // Cleared only after every earlier step succeeded, so a failure above leaves it
                // stored unless the catch clears it.
                _customLoginTokenStorage.Clear();
                _logger.Debug("Custom login token authentication successful.");
                _status.LoginFailed = false;
                return token;
            }
            catch (OAuthException ex)
            {
                // Without an existing token, any OAuth failure marks the login failed and discards
                // the login token. With an existing token, only a rejected login token does so;
                // other OAuth errors leave it stored.
                if (existingToken == null || ex is InvalidCustomLoginTokenException)
                {
                    _status.LoginFailed = true;
                    _customLoginTokenStorage.Clear();
                }
                throw;
            }
        }
    }
}
