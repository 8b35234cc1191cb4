/*
 * Merges change notifications from protection status, licensing, background scans, VPN, user
 * profile, game booster, and inbox into one StatusChanged event. The payload is always a full
 * SystrayStatus built by the status provider at the moment the event fires. All subscriptions are
 * made in the constructor and never removed. Each source is routed to the GetStatus overload that
 * matches the data its event carries: fresh findings, the new VPN status, or nothing. In the last
 * case the provider reads the current scanner findings and VPN status itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Services.Systray;
using Dalrotia.Spotlight.Service.Core.Services.Systray.Antivirus;
using Dalrotia.Spotlight.Service.Core.Services.Systray.GameBooster;
using Dalrotia.Spotlight.Service.Core.Services.Systray.Inbox;
using Dalrotia.Spotlight.Service.Core.Services.Systray.Vpn;
using Dalrotia.Spotlight.Service.Licensing;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.Systray
{
    [ExportEx(typeof(ISystrayStatusFeed))]
    internal sealed class SystrayStatusFeed : ISystrayStatusFeed
    {
        /// <summary>
        /// Shared empty collection. When scan results are cleared, the status is built with zero
        /// findings, which gives an issue count of 0 and a Default icon.
        /// </summary>
        private static readonly IReadOnlyCollection<Finding> EmptyFindings = Array.Empty<Finding>();

        private readonly ISystrayStatusProvider _statusProvider;

        public SystrayStatusFeed(
            IBackgroundScanner backgroundScanner,
            ILicenseProvider licenseProvider,
            Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.IProtectionModulesStatus protectionStatus,
            ISystrayStatusProvider statusProvider,
            IVpnStatusProvider vpnStatusProvider,
            IUserProfileStatusProvider userProfileStatusProvider,
            IGameBoosterProvider gameBoosterProvider,
            IInboxStatusProvider inboxStatusProvider)
        {
            protectionStatus.StatusChanged += (sender, args) => RaiseStatusChanged();
            licenseProvider.LicenseChanged += (sender, args) => RaiseStatusChanged();
            // The findings are copied into a list once, because the provider enumerates them
            // twice: once for the icon status and once for the issue count.
            backgroundScanner.ScanFinished += (sender, args) => RaiseStatusChanged(args.Findings.ToList());
            backgroundScanner.ScanResultsCleared += (sender, args) => RaiseStatusChanged(EmptyFindings);
            // The VPN event argument is the new VpnStatus itself, so it is used directly instead
            // of being read back from the provider.
            vpnStatusProvider.StatusChanged += (sender, args) => RaiseStatusChanged(args);
            userProfileStatusProvider.StatusChanged += (sender, args) => RaiseStatusChanged();
            gameBoosterProvider.FeatureStateChanged += (sender, args) => RaiseStatusChanged();
            gameBoosterProvider.EngineStateChanged += (sender, args) => RaiseStatusChanged();
            inboxStatusProvider.StatusChanged += (sender, args) => RaiseStatusChanged();
            _statusProvider = statusProvider;
        }

        public event EventHandler<SystrayStatus> StatusChanged;

        /// <summary>
        /// Builds the status with the given VPN state and the scanner's current findings.
        /// </summary>
        private void RaiseStatusChanged(VpnStatus vpnStatus)
        {
            StatusChanged?.Invoke(this, _statusProvider.GetStatus(vpnStatus));
        }

        /// <summary>
        /// Builds the status entirely from the providers' current values.
        /// </summary>
        private void RaiseStatusChanged()
        {
            StatusChanged?.Invoke(this, _statusProvider.GetStatus());
        }

        /// <summary>
        /// Builds the status from the given findings and the current VPN status.
        /// </summary>
        private void RaiseStatusChanged(IReadOnlyCollection<Finding> findings)
        {
            StatusChanged?.Invoke(this, _statusProvider.GetStatus(findings));
        }
    }
}
