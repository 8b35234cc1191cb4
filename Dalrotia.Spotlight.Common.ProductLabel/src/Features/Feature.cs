/*
 * Lists the product features that IFeatureAvailability.IsEnabled answers for and that
 * IFeatureSet.IsAvailable can take as an enum value.
 */
namespace Dalrotia.Spotlight.Common.ProductLabel.Features
{
    public enum Feature
    {
        /// <summary>
        /// Members take values from 0 in declaration order, so inserting one renumbers all that
        /// follow.
        /// </summary>
        AntivirusStatus,
        AntivirusQuarantine,
        AntivirusScan,
        InstallAntivirus,
        BrowserSafety,
        Firewall,
        PasswordManager,
        CookieCleaner,
        FileShredder,
        PrivacySettings,
        SoftwareUpdater,
        DriverUpdater,
        BatterySaver,
        DuplicatesFileFinder,
        Optimizer,
        AdvancedTools,
        Vpn,
        Ncp,
        GameBooster,
        Backup,
        IdentityAssistant,
        Dummy,
        StartupOptimizer
    }
}
