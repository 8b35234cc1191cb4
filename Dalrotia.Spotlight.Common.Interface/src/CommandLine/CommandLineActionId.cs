/*
 * Enumerates the actions a command line can request, with implicit values from 0 in declaration
 * order, so inserting a member shifts every later number. Most members carry SkipStartPage; the
 * four without it are ShowFirewallWelcomePage, OpenSafeSearchInstallAfterClose,
 * OpenDalrotiaSecureBrowserAfterClose and Activate.
 */
namespace Dalrotia.Spotlight.Common.Interface.CommandLine
{
    public enum CommandLineActionId
    {
        /// <summary>
        /// ShowFirewallWelcomePage is 0, the default value, and has no SkipStartPage attribute.
        /// </summary>
        ShowFirewallWelcomePage,
        /// <summary>
        /// The attribute is written fully qualified on each member; it adds metadata only and does
        /// not change the member's number.
        /// </summary>
        [Dalrotia.Spotlight.Common.Interface.CommandLine.SkipStartPage] ShowSecurityTab,
        [Dalrotia.Spotlight.Common.Interface.CommandLine.SkipStartPage] ManageAntivirus,
        [Dalrotia.Spotlight.Common.Interface.CommandLine.SkipStartPage] OpenQuarantine,
        [Dalrotia.Spotlight.Common.Interface.CommandLine.SkipStartPage] StartAntivirusScan,
        [Dalrotia.Spotlight.Common.Interface.CommandLine.SkipStartPage] ShowAntivirusInstallPage,
        [Dalrotia.Spotlight.Common.Interface.CommandLine.SkipStartPage] ShowBackgroundScanResults,
        [Dalrotia.Spotlight.Common.Interface.CommandLine.SkipStartPage] StartUserRegistrationFlow,
        [Dalrotia.Spotlight.Common.Interface.CommandLine.SkipStartPage] StartSmartScan,
        [Dalrotia.Spotlight.Common.Interface.CommandLine.SkipStartPage] StartSoftwareUpdaterScan,
        [Dalrotia.Spotlight.Common.Interface.CommandLine.SkipStartPage] StartOptimizerScan,
        [Dalrotia.Spotlight.Common.Interface.CommandLine.SkipStartPage] ShowPlans,
        [Dalrotia.Spotlight.Common.Interface.CommandLine.SkipStartPage] ShowTrial,
        [Dalrotia.Spotlight.Common.Interface.CommandLine.SkipStartPage] ShowSettings,
        [Dalrotia.Spotlight.Common.Interface.CommandLine.SkipStartPage] CloseSettings,
        [Dalrotia.Spotlight.Common.Interface.CommandLine.SkipStartPage] RenewLicense,
        [Dalrotia.Spotlight.Common.Interface.CommandLine.SkipStartPage] CustomLoginToken,
        [Dalrotia.Spotlight.Common.Interface.CommandLine.SkipStartPage] ShowInbox,
        [Dalrotia.Spotlight.Common.Interface.CommandLine.SkipStartPage] ForceAvUpdate,
        /// <summary>
        /// OpenSafeSearchInstallAfterClose is 19 and lacks SkipStartPage, as does
        /// OpenDalrotiaSecureBrowserAfterClose at 30.
        /// </summary>
        OpenSafeSearchInstallAfterClose,
        [Dalrotia.Spotlight.Common.Interface.CommandLine.SkipStartPage] ShowFirewallRules,
        [Dalrotia.Spotlight.Common.Interface.CommandLine.SkipStartPage] ShowFirewallRuleDetails,
        [Dalrotia.Spotlight.Common.Interface.CommandLine.SkipStartPage] ShowAfterProductUpdateDialog,
        [Dalrotia.Spotlight.Common.Interface.CommandLine.SkipStartPage] ShowFirewallAddRuleDialog,
        [Dalrotia.Spotlight.Common.Interface.CommandLine.SkipStartPage] ShowFirewallIpRuleDetails,
        [Dalrotia.Spotlight.Common.Interface.CommandLine.SkipStartPage] ShowFirewallAddIpRuleDialog,
        [Dalrotia.Spotlight.Common.Interface.CommandLine.SkipStartPage] ActivateIdentityAssistant,
        [Dalrotia.Spotlight.Common.Interface.CommandLine.SkipStartPage] ShowWebProtectionDomains,
        [Dalrotia.Spotlight.Common.Interface.CommandLine.SkipStartPage] StartHidden,
        [Dalrotia.Spotlight.Common.Interface.CommandLine.SkipStartPage] OpenUrl,
        OpenDalrotiaSecureBrowserAfterClose,
        [Dalrotia.Spotlight.Common.Interface.CommandLine.SkipStartPage] ShowMainUiOverlayAlert,
        [Dalrotia.Spotlight.Common.Interface.CommandLine.SkipStartPage] ShowSecureBrowserPage,
        [Dalrotia.Spotlight.Common.Interface.CommandLine.SkipStartPage] ShowVpnPage,
        [Dalrotia.Spotlight.Common.Interface.CommandLine.SkipStartPage] ShowAppStorePage,
        Activate,
        /// <summary>
        /// Activate is 35 and ShowCrypto is 36; adding members after this one keeps all earlier
        /// values.
        /// </summary>
        [Dalrotia.Spotlight.Common.Interface.CommandLine.SkipStartPage] ShowCrypto
    }
}
