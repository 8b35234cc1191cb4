/*
 * Serializable status snapshots for the tray. One holds antivirus protection details; the other
 * aggregates antivirus, notify icon, VPN, user profile, game booster and trade compliance states
 * with issue and unread message counts.
 */
using System;
using Dalrotia.Acp.Resources;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance;

namespace Dalrotia.Spotlight.Common.Interface.Services.Systray
{
    [Serializable]
    public class AntivirusStatus
    {
        public RealtimeProtectionStatus RealtimeProtectionStatus { get; set; }

        /// <summary>Days ago a succeeded update</summary>
        public int LastUpdateDaysAgo { get; set; }

        public SettingsProtectionStatus SettingsProtectionStatus { get; set; }
    }

    [Serializable]
    public class SystrayStatus
    {
        public AntivirusStatus AntivirusStatus { get; set; }
        public NotifyIconStatus NotifyIconStatus { get; set; }
        public int IssuesCount { get; set; }
        public VpnStatus VpnStatus { get; set; }
        public UserProfileStatus UserProfileStatus { get; set; }
        public GameBoosterFeatureStatus GameBoosterFeatureStatus { get; set; }
        /// <summary>
        /// Uses the four-state trade compliance enum: Disabled, Loading, Error or Enabled.
        /// </summary>
        public TradeComplianceStatus TradeComplianceStatus { get; set; }
        public int UnreadMessageCount { get; set; }
    }
}
