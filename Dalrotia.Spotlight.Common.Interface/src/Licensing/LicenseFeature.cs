/*
 * Names licensed features by pinned codes 0 to 18. Many aliases map onto seven of those codes, so
 * a license check on an alias tests its target feature's code. Because several names share one
 * value, ToString on such a value returns only one of them, and which one cannot be relied on.
 */
namespace Dalrotia.Spotlight.Common.Interface.Licensing
{
    /// <summary>
    /// Zero is Unknown; the values are pinned explicitly.
    /// </summary>
    public enum LicenseFeature : int
    {
        Unknown = 0,
        Antivirus = 1,
        SoftwareUpdater = 2,
        Optimizer = 3,
        PrivacyScanner = 4,
        BreachMonitor = 5,
        Firewall = 6,
        GameBooster = 7,
        Vpn = 8,
        /// <summary>
        /// Codes 9 to 18 and GameBooster (7) have no aliases.
        /// </summary>
        DevicePerformanceSpeedUpAll = 9,
        PerformanceOptimization = 10,
        FileOptimization = 11,
        EmailCleaner = 12,
        OtherPcCleanup = 13,
        FreeUpDiskSpace = 14,
        EndpointSdkIntegration = 15,
        SmartShopping = 16,
        SimpleMail = 17,
        ManualDriverUpdate = 18,

        // Names the features above go by in the parts that check them.
        Antimalware = Antivirus,
        FullAntivirus = Antivirus,
        PremiumAntivirus = Antivirus,
        FileScan = Antivirus,
        AntiRansomware = Antivirus,
        EnableUpdaterPro = SoftwareUpdater,
        AutoUpdate = SoftwareUpdater,
        UpdateSoftware = SoftwareUpdater,
        ExtendedProductPatches = SoftwareUpdater,
        PcSpeedup = Optimizer,
        OptimizerFullSupport = Optimizer,
        BasicAppOptimizations = Optimizer,
        PremiumBasket = Optimizer,
        Performance = Optimizer,
        OptimizerApprenticeFeatures = Optimizer,
        SystemJunk = Optimizer,
        /// <summary>
        /// AutoTuning maps to PrivacyScanner (4), not to Optimizer (3).
        /// </summary>
        AutoTuning = PrivacyScanner,
        IdentityAssistance = BreachMonitor,
        IdProtection = BreachMonitor,
        FirewallProtection = Firewall,
        FirewallAdvanced = Firewall,
        /// <summary>
        /// VPN and Vpn differ only in case. Both are 8, so parsing either spelling gives the same
        /// value.
        /// </summary>
        VPN = Vpn
    }
}
