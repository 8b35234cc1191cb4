/*
 * Lists tray event kinds, and most action entries carry Description text. Values run from 0 upward
 * in declaration order, so inserting a member shifts the value of every member after it.
 */
using System.ComponentModel;

namespace Dalrotia.Spotlight.Common.Interface.Systray
{
	public enum EventKind
	{
		Unknown,
		ContextMenuOpen,
		SystrayIconClick,
		[Description("Manage Antivirus")]
		ManageAntivirus,
		[Description("Update Antivirus")]
		UpdateAntivirus,
		[Description("Run Quick Scan")]
		RunQuickScan,
		[Description("Run Full Scan")]
		RunFullScan,
		[Description("Run Smart Scan")]
		RunSmartScan,
		[Description("Enable Real Time Protection")]
		EnableProtection,
		/// <summary>
		/// SnoozeProtection and several later members have no Description, so looking up that
		/// attribute on them finds nothing.
		/// </summary>
		SnoozeProtection,
		[Description("Turn on VPN")]
		ConnectVpn,
		[Description("Turn off VPN")]
		DisconnectVpn,
		[Description("Register User")]
		RegisterUser,
		[Description("Start main UI")]
		StartMainUi,
		[Description("Start Inbox")]
		StartInbox,
        [Description("Turn off Game booster")]
        TurnOffGameBooster,
        [Description("Turn on Game booster")]
        TurnOnGameBooster,
        OpenAddin,
        OpenSupport,
        OpenFeedback,
        OpenGameBooster,
        OpenVpn,
        SnoozeRealTimeProtectionDuration
    }
}
