/*
 * Serializable request to change one protection module's status. It also says how long the module
 * stays off and which UI part asked for the change. The enums for modules, module statuses, action
 * sources and operation results sit beside it.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments
{
    [Serializable]
    public class SetStatusArgs : DefaultArgs
    {
        public AntivirusModule Module { get; set; }

        public AntivirusModuleStatus Status { get; set; }

        /// <summary>
        /// Defaults to TimeSpan.Zero when the caller leaves it unset.
        /// </summary>
        public TimeSpan TurnOffDuration { get; set; }

        public AntivirusActionSource Source { get; set; }
    }

    /// <summary>
    /// Members take implicit values from 0 in declaration order, so inserting a member shifts the
    /// value of every later member.
    /// </summary>
    public enum AntivirusModule
    {
        Guard,
        MailGuard,
        WebGuard,
        ExtendedRansomware,
        ApcPlus,
        Av,
        Edr,
        Ransomware,
        RealTimeProtection,
        /// <summary>
        /// An alias with the same numeric value as RealTimeProtection, so both spellings compare
        /// equal. WebProtection then continues numbering from that shared value.
        /// </summary>
        RealtimeProtection = RealTimeProtection,
        WebProtection,
        NetProtection,
        IpProtection,
        Scanner,
        SystemScanner,
        ComputerScan,
        Quarantine,
        QuarantineManager,
        Detection,
        Bitpicker,
        RansomwarePreventionHost
    }

    public enum AntivirusModuleStatus
    {
        /// <summary>
        /// Unknown is 0, so an unset Status holds Unknown.
        /// </summary>
        Unknown,
        NotInstalled,
        Disabled,
        Enabled,
        Snoozed,
        Stopped,
        NotAvailable,
        NotEnabled,
        Undetermined,
        Running,
        Error
    }

    // indicates from which UI part the module status was changed.
    public enum AntivirusActionSource
    {
        Unknown,
        Tile,
        Banner,
        Systray,
        Ipm,
        Automatic,
        Dashboard,
        Gui,
        ClientApiSystemTray,
        SystemTrayApp,
        SpotlightAppGeneralSettings,
        SpotlightAppAntivirusSettings,
        ScanInterruptionRetryDialog,
        ApplicationTimer,
        AsProduct
    }

    public enum AntivirusModuleResult
    {
        /// <summary>
        /// Success is 0, which makes it the default value of an unset result.
        /// </summary>
        Success,
        NotFound,
        Failed,
        Error,
        Failure,
        OtherError,
        DoesNotExist,
        NotSupported,
        SuccessProblemsSolved
    }
}
