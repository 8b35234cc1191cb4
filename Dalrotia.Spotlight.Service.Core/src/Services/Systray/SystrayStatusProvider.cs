/*
 * Assembles a SystrayStatus snapshot by querying antivirus, icon, VPN, user-profile, game booster,
 * trade-compliance, and inbox providers at call time. The four GetStatus overloads all end in the
 * two-argument one. Callers that already hold fresh findings or a new VPN status pass them in. Any
 * value that is not passed is read from the background scanner or the VPN provider. Nothing is
 * cached, so every call reflects the providers' current state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Services.Systray;
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance;
using Dalrotia.Spotlight.Service.Core.Services.Systray.Antivirus;
using Dalrotia.Spotlight.Service.Core.Services.Systray.GameBooster;
using Dalrotia.Spotlight.Service.Core.Services.Systray.Inbox;
using Dalrotia.Spotlight.Service.Core.Services.Systray.Vpn;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.Systray
{
    [ExportEx(typeof(ISystrayStatusProvider))]
    internal sealed class SystrayStatusProvider : ISystrayStatusProvider
    {
        /// <summary>
        /// Fallback used when the background scanner returns no findings value.
        /// </summary>
        private static readonly IReadOnlyCollection<Finding> EmptyFindings = Array.Empty<Finding>();

        private readonly IBackgroundScanner _backgroundScanner;
        private readonly IAntivirusStatusProvider _antivirusStatusProvider;
        private readonly INotifyIconStatusProvider _iconStatusProvider;
        private readonly IVpnStatusProvider _vpnStatusProvider;
        private readonly IUserProfileStatusProvider _userProfileStatusProvider;
        private readonly IGameBoosterProvider _gameBoosterProvider;
        private readonly ITradeComplianceStatusProvider _tradeCompliance;
        private readonly IInboxStatusProvider _inboxStatusProvider;

        public SystrayStatusProvider(
            IAntivirusStatusProvider antivirusStatusProvider,
            IBackgroundScanner backgroundScanner,
            INotifyIconStatusProvider iconStatusProvider,
            IVpnStatusProvider vpnStatusProvider,
            IUserProfileStatusProvider userProfileStatusProvider,
            IGameBoosterProvider gameBoosterProvider,
            ITradeComplianceStatusProvider tradeCompliance,
            IInboxStatusProvider inboxStatusProvider)
        {
            _antivirusStatusProvider = antivirusStatusProvider;
            _backgroundScanner = backgroundScanner;
            _iconStatusProvider = iconStatusProvider;
            _vpnStatusProvider = vpnStatusProvider;
            _userProfileStatusProvider = userProfileStatusProvider;
            _gameBoosterProvider = gameBoosterProvider;
            _tradeCompliance = tradeCompliance;
            _inboxStatusProvider = inboxStatusProvider;
        }

        public SystrayStatus GetStatus()
        {
            return GetStatus(GetFindings());
        }

        public SystrayStatus GetStatus(VpnStatus vpnStatus)
        {
            return GetStatus(GetFindings(), vpnStatus);
        }

        /// <summary>
        /// The findings are enumerated twice, once by the icon provider and once for the count, so
        /// callers pass a materialized collection.
        /// </summary>
        public SystrayStatus GetStatus(IReadOnlyCollection<Finding> findings)
        {
            return GetStatus(findings, _vpnStatusProvider.GetStatus());
        }

        /// <summary>
        /// AntivirusStatus may be the default value when the antivirus provider has none;
        /// HostSystrayService.GetUmbrellaState treats a null value as unknown. Trade compliance is
        /// read from its property's current Value.
        /// </summary>
        public SystrayStatus GetStatus(IReadOnlyCollection<Finding> findings, VpnStatus vpnStatus)
        {
            return new SystrayStatus
            {
                AntivirusStatus = _antivirusStatusProvider.GetStatus().ValueOrDefault(),
                NotifyIconStatus = _iconStatusProvider.GetStatus(findings),
                IssuesCount = GetIssuesCount(findings),
                VpnStatus = vpnStatus,
                UserProfileStatus = _userProfileStatusProvider.GetStatus(),
                GameBoosterFeatureStatus = _gameBoosterProvider.GetFeatureStatus(),
                TradeComplianceStatus = _tradeCompliance.Status.Value,
                UnreadMessageCount = GetUnreadMessageCount(),
            };
        }

        /// <summary>
        /// A null inbox status counts as 0 unread messages.
        /// </summary>
        private int GetUnreadMessageCount()
        {
            return _inboxStatusProvider.GetStatus()?.UnreadMessageCount ?? 0;
        }

        /// <summary>
        /// Counts only findings that are not Neutral and have a nonzero Value. For example,
        /// {Neutral, 4}, {non-Neutral, 0} and {non-Neutral, 2} give 1.
        /// </summary>
        private static int GetIssuesCount(IReadOnlyCollection<Finding> findings)
        {
            return findings.Count(f => f.Severity != Severity.Neutral && f.Value != 0);
        }

        /// <summary>
        /// Returns a new list each call, filled with the scanner's findings, or an empty list when
        /// the scanner has none.
        /// </summary>
        private List<Finding> GetFindings()
        {
            return _backgroundScanner.GetFindings()
                .ValueOr(EmptyFindings)
                .ToList();
        }
    }
}
