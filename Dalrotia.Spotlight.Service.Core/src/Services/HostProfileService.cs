/*
 * Serves the user profile to clients and tells them when it changes. The constructor subscribes to
 * later profile values and turns login state changes into telemetry events. It also refreshes the
 * profile whenever the license changes. GetProfile returns the profile when one is present.
 * Otherwise it returns a delayed response and starts a background poll, which raises
 * ProfileChanged once a profile appears. Every ProfileChanged is sent on to clients as a
 * "ProfileChanged" event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Telemetry.Mixpanel;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Core.Reactive;
using Dalrotia.Spotlight.Service.Licensing;
using Dalrotia.Spotlight.Service.Licensing.Profile;
using DryIocAttributes;
using Serilog;
using Component = Dalrotia.Spotlight.Common.Utils.Logging.Component;

namespace Dalrotia.Spotlight.Service.Core.Services
{
    [ExportEx(typeof(IProfileServiceHost))]
    public class HostProfileService : HostBaseService, IProfileServiceHost, IDisposable
    {
        private static readonly TimeSpan LogErrorAfterProfileUnavailableTimeout = TimeSpan.FromSeconds(30);
        private static readonly TimeSpan ProfileCheckPeriod = TimeSpan.FromSeconds(5);

        protected override Type ClientServiceType => typeof(IProfileServiceClient);

        public event EventHandler<EventArgs> ProfileChanged;

        private readonly ILogger _logger = LoggerFactory.GetLogger<HostProfileService>(Component.ServiceHost);
        private readonly IProfileProvider _profileProvider;
        private readonly ITaskRunner _taskRunner;
        private readonly CompositeDisposable _disposable;
        private Task _profileWaitingTask;

        public HostProfileService(IHostCommunicationService communicationService, IProfileProvider profileProvider,
            ILicenseProvider licenseProvider, IMixpanelEventTracker mixpanel, ITaskRunner taskRunner)
            : base(communicationService)
        {
            _profileProvider = profileProvider;
            _taskRunner = taskRunner;

            // Subscribing to its own event means both the subscription below and the poll reach
            // clients through this one path.
            ProfileChanged += (sender, args) => SendEventWithArgs("ProfileChanged", EventArgs.Empty);

            _disposable = new CompositeDisposable(
                _profileProvider.Profile.SkipCurrentValue()
                    .Subscribe(_ => NotifyProfileChanged()),

                _profileProvider.LoginStateChanges.Select(GetLoginStateTelemetrySection)
                    .Where(section => !string.IsNullOrEmpty(section))
                    .Subscribe(section => mixpanel.TrackEventAsync("Spotlight Profile Change", new Dictionary<string, object> {{ "section", section }})));

            // A license change makes the provider refresh the profile, and a new profile value
            // then reaches clients through the subscription above.
            licenseProvider.LicenseChanged += LicenseChanged;
        }

        public void Dispose()
        {
            // Disposing ends both subscriptions.
            _disposable.Dispose();
        }

        private void LicenseChanged(object sender, EventArgs e)
        {
            _profileProvider.Refresh();
        }

        public ProfileResponse GetProfile()
        {
            try
            {
                var profileData = _profileProvider.Profile.Value;
                return profileData.Match(
                    profile => new ProfileResponse {Response = Common.Interface.Response.EResponse.RESPONSE_SUCCESS, Profile = profile},
                    () =>
                    {
                        // Only the first call that finds no profile starts a poll. The field is
                        // never reset, so later misses on the same instance start no new poll,
                        // even after the first one has finished.
                        if (_profileWaitingTask == null)
                        {
                            _profileWaitingTask = _taskRunner.RunOnThreadPoolThread(AwaitProfileAsync);
                        }

                        // A delayed response tells the client to wait for ProfileChanged and then
                        // ask again.
                        return new ProfileResponse {Response = Common.Interface.Response.EResponse.RESPONSE_DELAYED, Profile = null};
                    });
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to get profile");
                return new ProfileResponse {Response = Common.Interface.Response.EResponse.RESPONSE_FAILED, Profile = null};
            }
        }

        private async Task AwaitProfileAsync()
        {
            _logger.Debug("Profile is not initialized, starting polling periodically...");
            
            // The loop continues while 5 times the retry count is at most 30, so it checks at
            // retries 0 to 6. That makes seven checks, with a 5-second delay after each miss,
            // about 35 seconds in all before the error is logged.
            for (int retryCount = 0;
                ProfileCheckPeriod.TotalSeconds * retryCount <= LogErrorAfterProfileUnavailableTimeout.TotalSeconds;
                retryCount++)
            {
                if (_profileProvider.Profile.Value.HasValue())
                {
                    _logger.Debug("Profile initialized, stop polling.");
                    // Raising ProfileChanged here lets clients that got a delayed response fetch
                    // the profile now that it exists.
                    NotifyProfileChanged();
                    return;
                }

                // The delay is passed CancellationToken.None, so Dispose does not stop a poll that
                // is running.
                await _taskRunner.Delay(ProfileCheckPeriod, CancellationToken.None);
            }
            
            _logger.Error("User profile initialization took more than 30 sec.");
        }
        
        private void NotifyProfileChanged()
        {
            ProfileChanged?.Invoke(this, EventArgs.Empty);
        }

        private static string GetLoginStateTelemetrySection(LoginStateChange state)
        {
            switch (state)
            {
                case LoginStateChange.LoggedIn:
                    return "user_logged_in";
                case LoginStateChange.LoggedOut:
                    return "user_logged_out";
                case LoginStateChange.LoginChanged:
                    return "user_login_changed";
                default:
                    // Any other login state maps to an empty section, which the constructor's
                    // filter drops.
                    return string.Empty;
            }
        }
    }
}
