/*
 * Chooses how the next OAuth token is obtained, from the cached container and from whether a
 * custom login token is waiting in storage. The checks run in a fixed order. An expired but
 * refreshable token is refreshed first. A pending custom login token comes next. An invalid or
 * missing token then triggers full new-device registration. Only when none of these applies is the
 * cached token reused.
 */
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Core.Devices.Common;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Initialization;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Initialization.AppInstances;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Configuration;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Licensing;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Strategies
{
    [ExportEx(typeof(IAuthenticationStrategyFactory))]
    internal class AuthenticationStrategyFactory : IAuthenticationStrategyFactory
    {
        private readonly IOAuthApiService _authApiService;
        private readonly IDeviceInformation _deviceInformation;
        private readonly IUserInfoInitializer _userInfoInitializer;
        private readonly IDeviceInfoInitializer _deviceInfoInitializer;
        private readonly IAppInstanceInitializer _appInstanceInitializer;
        private readonly ICustomLoginTokenStorage _customLoginTokenStorage;
        private readonly LicenseVerificationStatus _customLoginTokenLoginStatus;
        private readonly IClock _clock;

        public AuthenticationStrategyFactory(IOAuthApiService authApiService, IDeviceInformation deviceInformation, IUserInfoInitializer userInfoInitializer, IDeviceInfoInitializer deviceInfoInitializer, IAppInstanceInitializer appInstanceInitializer, ICustomLoginTokenStorage customLoginTokenStorage, LicenseVerificationStatus licenseVerificationStatus, IClock clock)
        {
            _authApiService = authApiService;
            _deviceInformation = deviceInformation;
            _userInfoInitializer = userInfoInitializer;
            _deviceInfoInitializer = deviceInfoInitializer;
            _appInstanceInitializer = appInstanceInitializer;
            _customLoginTokenStorage = customLoginTokenStorage;
            _customLoginTokenLoginStatus = licenseVerificationStatus;
            _clock = clock;
        }

        public IAuthenticationStrategy Create(OAuthTokenContainer currentTokenContainer)
        {
            // A null or empty stored value counts as no custom login token.
            var usesCustomLoginToken = !string.IsNullOrEmpty(_customLoginTokenStorage.Get());

            // Checked before validity: a refreshable container that expired at 10:00 is refreshed
            // at 10:05 rather than sent to new-device registration.
            if (IsExpired(currentTokenContainer))
            {
                var refreshStrategy = new RefreshStrategy(_authApiService, currentTokenContainer.Token.RefreshToken);
                // With a pending custom login token, the refreshed token becomes the existing
                // token for the custom-login exchange instead of being returned directly.
                return usesCustomLoginToken ?
                        CreateCustomLoginTokenStrategy(refreshStrategy.GetPermanentTokenAsync)
                        : (IAuthenticationStrategy)refreshStrategy;
            }

            if (usesCustomLoginToken)
            {
                // An invalid or missing cached token is passed as null, which the custom login
                // strategy treats as having no existing token.
                var validCachedToken = IsValid(currentTokenContainer) ? currentTokenContainer.Token : null;
                return CreateCustomLoginTokenStrategy(()=>
                {
                    return System.Threading.Tasks.Task.FromResult(validCachedToken);
                });
            }

            // Reached only when neither a refresh nor a custom login token applies.
            if (!IsValid(currentTokenContainer))
                return new NewDeviceStrategy(_authApiService, _userInfoInitializer, _deviceInfoInitializer, _appInstanceInitializer);

            return new ValidTokenStrategy(currentTokenContainer.Token);
        }

        private IAuthenticationStrategy CreateCustomLoginTokenStrategy(System.Func<System.Threading.Tasks.Task<OAuthToken>> tokenProvider)
        {
            return new CustomLoginTokenStrategy(_authApiService, _deviceInformation, _deviceInfoInitializer, _customLoginTokenStorage, _customLoginTokenLoginStatus, tokenProvider);
        }

        /// <summary>
        /// A null container, or one that cannot be refreshed, is never treated as expired.
        /// </summary>
        private bool IsExpired(OAuthTokenContainer tokenContainer) => tokenContainer?.CanBeRefreshed() == true && tokenContainer.ExpirationDate < _clock.UtcNow;

        /// <summary>
        /// A null container counts as not valid.
        /// </summary>
        private static bool IsValid(OAuthTokenContainer tokenContainer) => tokenContainer?.IsValid() ?? false;
    }
}
