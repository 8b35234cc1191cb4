/*
 * Turns OAuth token changes into license activation notifications. The constructor subscribes to
 * the token feed. On each new token it raises activation failed if a login failure was flagged in
 * the shared verification status, and raises a status reset otherwise. StartVerification writes
 * the custom login token to the same login setting that CustomLoginTokenStorage reads, then
 * requests a token from the token provider. Dispose ends the feed subscription.
 */
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Licensing;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;
using System;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication
{
    [ExportEx(typeof(ILicenseVerifier))]
    internal class LicenseVerifier : ILicenseVerifier, IDisposable
    {
        private readonly IGlobalSettings _settings;
        private readonly ILoginStatusNotifier _statusService;
        private readonly IOAuthTokenProvider _tokenProvider;
        private readonly LicenseVerificationStatus _verificationStatus;
        private readonly IDisposable _subscription;
        
        public LicenseVerifier(IGlobalSettings settings, ILoginStatusNotifier statusService, IOAuthTokenProvider tokenProvider, 
                               IOAuthTokenFeed tokenFeed, LicenseVerificationStatus verificationStatus)
        {
            _settings           = settings;
            _statusService      = statusService;
            _tokenProvider      = tokenProvider;
            _verificationStatus = verificationStatus;

            // The token value is ignored; only the arrival of a new token matters.
            _subscription = tokenFeed.Subscribe(_ => OnTokenChanged());
        }

        public async Task StartVerification(string customLoginToken)
        {
            _settings.Write(SettingsSections.LoginSection, "CustomLoginToken", customLoginToken);
            
            await InitLoginAsync();
        }

        public void Dispose()
        {
            _subscription.Dispose();
        }

        private async Task InitLoginAsync()
        {
            await _tokenProvider.GetTokenAsync();
        }

        private void OnTokenChanged()
        {
            // The flag is cleared before the event is raised, so one failure is reported once. The
            // next token change raises a reset instead.
            if (_verificationStatus.LoginFailed)
            {
                _verificationStatus.LoginFailed = false;
                _statusService.RaiseLicenseActivationFailed();
                return;
            }

            _statusService.RaiseLicenseActivationStatusReset();
        }
    }
}
