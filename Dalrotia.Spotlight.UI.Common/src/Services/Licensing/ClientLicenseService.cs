/*
 * Client proxy for the license host that also keeps a live, deduplicated stream of the main
 * license. Each command method passes its own name, with default or caller-supplied arguments, to
 * the inherited SendCommand. The constructor fetches the main license once, then fetches it again
 * on every LicenseChanged event. Each distinct non-null result goes into a one-item replay
 * subject, so late subscribers get the current license at once. Every license passing through that
 * stream is also checked for trial status, and a trial is recorded in the user settings.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.UI.Common.Interface.Settings;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Acp.Resources.ConnectClient;
using DryIoc;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Common.Services.Licensing
{
    [ExportEx(typeof(ILicenseServiceClient))]
    [ExportEx(typeof(ILicenseServiceBase))]
    public sealed class ClientLicenseService : ClientBaseService, ILicenseServiceClient, IDisposable
    {
        private readonly ICurrentUserSettings _userSettings;
        private readonly IDisposable _mainLicenseFeedSubscription;

        /// <summary>
        /// Holds only the most recent license, so MainLicenseFeed replays it to each new
        /// subscriber.
        /// </summary>
        private readonly ReplaySubject<LicenseInformation> _replayMainLicenseFeed = new ReplaySubject<LicenseInformation>(1);

        public ClientLicenseService(IClientCommunicationService communicationService, IEqualityComparer<LicenseInformation> comparer, ICurrentUserSettings userSettings) : base(communicationService)
        {
            _userSettings = userSettings;

            // Turns the LicenseChanged event, looked up by name, into a signal with no payload.
            LicenseChangedFeed = Observable.FromEventPattern(this, nameof(LicenseChanged))
                                           .Select(_ => Unit.Default);

            // StartWith evaluates GetInitialMainLicense right here, so a host call happens during
            // construction. Failed refetches are dropped, but a failed initial fetch yields null,
            // which reaches DistinctUntilChanged before the null filter, so the comparer can
            // receive null. Example: initial A, then refetches A and B emit only A and then B.
            var customMainLicenseFeed = LicenseChangedFeed.Select(_ => GetMainLicense())
                                                          .Where(response => response.Response == EResponse.Success && response.License != null)
                                                          .Select(response => response.License)
                                                          .StartWith(GetInitialMainLicense())
                                                          .DistinctUntilChanged(comparer)
                                                          .Where(l => l != null)
                                                          .Do(OnLicenseChange);

            // Subscribing in the constructor makes the stream hot: the initial license passes
            // through the trial check immediately, whether or not anyone reads MainLicenseFeed.
            _mainLicenseFeedSubscription = customMainLicenseFeed.Subscribe(_replayMainLicenseFeed);

            LicenseInformation GetInitialMainLicense()
            {
                var response = GetMainLicense();
                return response.IsSuccess() ? response.License : null;
            }
        }

        public event EventHandler<System.EventArgs> LicenseChanged;

        public IObservable<Unit> LicenseChangedFeed { get; }

        public IObservable<LicenseInformation> MainLicenseFeed => _replayMainLicenseFeed;
        protected override Type HostServiceType => typeof(ILicenseServiceHost);

        public LicenseResponse GetLicense(LicenseServiceGetLicenseArgs args)
        {
            return SendCommand<LicenseResponse>(args, nameof(GetLicense));
        }

        public LicenseResponse GetMainLicense()
        {
            return SendCommand<LicenseResponse>(new DefaultArgs(), nameof(GetMainLicense));
        }

        public DefaultResponse Refresh()
        {
            return SendCommand<DefaultResponse>(new DefaultArgs(), nameof(Refresh));
        }

        public DefaultResponse StartVerification(VerifyLicenseArgs args)
        {
            return SendCommand<DefaultResponse>(args, nameof(StartVerification));
        }

        public DefaultResponse TrackPurchase()
        {
            return SendCommand<DefaultResponse>(new DefaultArgs(), nameof(TrackPurchase));
        }

        public void Dispose()
        {
            _replayMainLicenseFeed.Dispose();
            _mainLicenseFeedSubscription.Dispose();
        }

        private void OnLicenseChange(LicenseInformation license)
        {
            // The setting is written only when a trial is seen; this code never clears it.
            if (license.IsTrial())
            {
                _userSettings.Write(SettingsSections.Application, "TrialApplied", true);
            }
        }
    }
}
