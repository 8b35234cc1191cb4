namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.LansazoSmartScan
{
    /// <summary>
    /// The text keys of the quick check steps (header, warning text and warning description of
    /// each step); each key is the member's name.
    /// </summary>
    internal static class texts
    {
        public const string LansazoSmartScan_ScanStep_KeepSafeVerifySystemFiles_Header = nameof(LansazoSmartScan_ScanStep_KeepSafeVerifySystemFiles_Header);
        public const string LansazoSmartScan_ScanStep_KeepSafeVerifySystemFiles_WarningText = nameof(LansazoSmartScan_ScanStep_KeepSafeVerifySystemFiles_WarningText);
        public const string LansazoSmartScan_ScanStep_KeepSafeVerifySystemFiles_WarningDescription = nameof(LansazoSmartScan_ScanStep_KeepSafeVerifySystemFiles_WarningDescription);
        public const string LansazoScan_ScanStep_SafeNetwork_Header = nameof(LansazoScan_ScanStep_SafeNetwork_Header);
        public const string LansazoScan_ScanStep_SafeNetwork_WarningText = nameof(LansazoScan_ScanStep_SafeNetwork_WarningText);
        public const string LansazoScan_ScanStep_SafeNetwork_WarningDescription = nameof(LansazoScan_ScanStep_SafeNetwork_WarningDescription);
        public const string LansazoSmartScan_ScanStep_KeepSafeWindowsUpdates_Header = nameof(LansazoSmartScan_ScanStep_KeepSafeWindowsUpdates_Header);
        public const string LansazoSmartScan_ScanStep_KeepSafeWindowsUpdates_WarningText = nameof(LansazoSmartScan_ScanStep_KeepSafeWindowsUpdates_WarningText);
        public const string LansazoSmartScan_ScanStep_KeepSafeWindowsUpdates_WarningDescription = nameof(LansazoSmartScan_ScanStep_KeepSafeWindowsUpdates_WarningDescription);
        public const string LansazoScan_ScanStep_AutomationRules_Header = nameof(LansazoScan_ScanStep_AutomationRules_Header);
        public const string LansazoScan_ScanStep_AutomationRules_WarningText = nameof(LansazoScan_ScanStep_AutomationRules_WarningText);
        public const string LansazoScan_ScanStep_AutomationRules_WarningDescription = nameof(LansazoScan_ScanStep_AutomationRules_WarningDescription);
        public const string LansazoSmartScan_ScanStep_BoostYourPcFreeDiskSpace_Header = nameof(LansazoSmartScan_ScanStep_BoostYourPcFreeDiskSpace_Header);
        public const string LansazoSmartScan_ScanStep_BoostYourPcFreeDiskSpace_WarningText = nameof(LansazoSmartScan_ScanStep_BoostYourPcFreeDiskSpace_WarningText);
        public const string LansazoSmartScan_ScanStep_BoostYourPcFreeDiskSpace_WarningDescription = nameof(LansazoSmartScan_ScanStep_BoostYourPcFreeDiskSpace_WarningDescription);
        public const string LansazoSmartScan_ScanStep_BoostYourPcUpdateOutdatedPrograms_Header = nameof(LansazoSmartScan_ScanStep_BoostYourPcUpdateOutdatedPrograms_Header);
        public const string LansazoSmartScan_ScanStep_BoostYourPcUpdateOutdatedPrograms_WarningText = nameof(LansazoSmartScan_ScanStep_BoostYourPcUpdateOutdatedPrograms_WarningText);
        public const string LansazoSmartScan_ScanStep_BoostYourPcUpdateOutdatedPrograms_WarningDescription = nameof(LansazoSmartScan_ScanStep_BoostYourPcUpdateOutdatedPrograms_WarningDescription);
        public const string LansazoSmartScan_ScanStep_BoostYourPcDisableUnusedPlugins_Header = nameof(LansazoSmartScan_ScanStep_BoostYourPcDisableUnusedPlugins_Header);
        public const string LansazoSmartScan_ScanStep_BoostYourPcDisableUnusedPlugins_WarningText = nameof(LansazoSmartScan_ScanStep_BoostYourPcDisableUnusedPlugins_WarningText);
        public const string LansazoSmartScan_ScanStep_BoostYourPcDisableUnusedPlugins_WarningDescription = nameof(LansazoSmartScan_ScanStep_BoostYourPcDisableUnusedPlugins_WarningDescription);
        public const string LansazoScan_ScanStep_FootPrintTracks_Header = nameof(LansazoScan_ScanStep_FootPrintTracks_Header);
        public const string LansazoScan_ScanStep_FootPrintTracks_WarningText = nameof(LansazoScan_ScanStep_FootPrintTracks_WarningText);
        public const string LansazoScan_ScanStep_FootPrintTracks_WarningDescription = nameof(LansazoScan_ScanStep_FootPrintTracks_WarningDescription);
        public const string LansazoScan_ScanStep_StartupAndBootPerformance_Header = nameof(LansazoScan_ScanStep_StartupAndBootPerformance_Header);
        public const string LansazoScan_ScanStep_StartupAndBootPerformance_WarningText = nameof(LansazoScan_ScanStep_StartupAndBootPerformance_WarningText);
        public const string LansazoScan_ScanStep_StartupAndBootPerformance_WarningDescription = nameof(LansazoScan_ScanStep_StartupAndBootPerformance_WarningDescription);
        public const string LansazoScan_ScanStep_LockdownAdvancedSecurity_Header = nameof(LansazoScan_ScanStep_LockdownAdvancedSecurity_Header);
        public const string LansazoScan_ScanStep_LockdownAdvancedSecurity_WarningText = nameof(LansazoScan_ScanStep_LockdownAdvancedSecurity_WarningText);
        public const string LansazoScan_ScanStep_LockdownAdvancedSecurity_WarningDescription = nameof(LansazoScan_ScanStep_LockdownAdvancedSecurity_WarningDescription);
        public const string LansazoScan_ScanStep_SecureBrowserCheck_Header = nameof(LansazoScan_ScanStep_SecureBrowserCheck_Header);
        public const string LansazoScan_ScanStep_SecureBrowserCheck_WarningText = nameof(LansazoScan_ScanStep_SecureBrowserCheck_WarningText);
        public const string LansazoScan_ScanStep_SecureBrowserCheck_WarningDescription = nameof(LansazoScan_ScanStep_SecureBrowserCheck_WarningDescription);
        public const string LansazoScan_ScanStep_VerifyPublisherCertificate_Header = nameof(LansazoScan_ScanStep_VerifyPublisherCertificate_Header);
        public const string LansazoScan_ScanStep_VerifyPublisherCertificate_WarningText = nameof(LansazoScan_ScanStep_VerifyPublisherCertificate_WarningText);
        public const string LansazoScan_ScanStep_VerifyPublisherCertificate_WarningDescription = nameof(LansazoScan_ScanStep_VerifyPublisherCertificate_WarningDescription);
        public const string LansazoScan_ScanStep_SafeBrowsingAndSecureOnlineCommunication_Header = nameof(LansazoScan_ScanStep_SafeBrowsingAndSecureOnlineCommunication_Header);
        public const string LansazoScan_ScanStep_SafeBrowsingAndSecureOnlineCommunication_WarningText = nameof(LansazoScan_ScanStep_SafeBrowsingAndSecureOnlineCommunication_WarningText);
        public const string LansazoScan_ScanStep_SafeBrowsingAndSecureOnlineCommunication_WarningDescription = nameof(LansazoScan_ScanStep_SafeBrowsingAndSecureOnlineCommunication_WarningDescription);
    }
}
