/*
 * Supplies the built-in catalogue of feature switches. Each FeatureDefinition pairs a name taken
 * from a Features member with a default on/off value and a flag, IsIncludedInIntegratedAll, which
 * is true unless an entry passes false. DefaultFeatureDefinitionProvider is exported to the DryIoc
 * container as IFeatureDefinitionProvider, so consumers resolve it through that interface and call
 * GetFeatures to read the list. The provider holds no state, and the definitions are plain data
 * objects whose name is the only value settable after construction.
 */
namespace Dalrotia.Spotlight.Common.Utils.Features
{
    using System.Collections.Generic;
    using DryIocAttributes;

    /// <summary>
    /// ExportEx registers this internal class with DryIoc under IFeatureDefinitionProvider, which
    /// is how it is found through the interface.
    /// </summary>
    [ExportEx(typeof(IFeatureDefinitionProvider))]
    internal class DefaultFeatureDefinitionProvider : IFeatureDefinitionProvider
    {
        /// <summary>
        /// Builds a fresh array on every call, so a caller that renames a definition through
        /// FeatureName changes only its own copy, and later calls still get the original names.
        /// </summary>
        public IEnumerable<FeatureDefinition> GetFeatures()
        {
            // Names come from nameof, so renaming a Features member updates the string here at
            // compile time, and removing one breaks the build instead of leaving a stale name.
            // Entries without a third argument get isIncludedInIntegratedAll true. For example,
            // IntegratedVpn is (true, true), RtpBanner is (true, false) and ZalneTiaEdition is
            // (false, false). Order is kept as written, and the array does not check names for
            // duplicates, so before adding an entry, search the list for an existing one.
            return new FeatureDefinition[]
            {
                new FeatureDefinition(nameof(Features.IntegratedAll), false),
                new FeatureDefinition(nameof(Features.IntegratedVpn), true),
                new FeatureDefinition(nameof(Features.IntegratedFileShredder), true),
                new FeatureDefinition(nameof(Features.IntegratedPrivacySettings), true),
                new FeatureDefinition(nameof(Features.IntegratedAntivirusStatus), true),
                new FeatureDefinition(nameof(Features.IntegratedFirewall), true),
                new FeatureDefinition(nameof(Features.IntegratedAntivirusQuarantine), true),
                new FeatureDefinition(nameof(Features.IntegratedAntivirusScans), true),
                new FeatureDefinition(nameof(Features.IntegratedAntivirusProtection), true),
                new FeatureDefinition(nameof(Features.IntegratedPasswordManager), true),
                new FeatureDefinition(nameof(Features.IntegratedJunkCleaner), true),
                new FeatureDefinition(nameof(Features.IntegratedBootOptimizer), true),
                new FeatureDefinition(nameof(Features.IntegratedProtectionSdk), false),
                new FeatureDefinition(nameof(Features.IntegratedDuplicateFileFinder), false),
                new FeatureDefinition(nameof(Features.IntegratedInbox), true),
                new FeatureDefinition(nameof(Features.IntegratedGameBooster), true),
                new FeatureDefinition(nameof(Features.IntegratedBackup), false),
                new FeatureDefinition(nameof(Features.IntegratedNcp), true),
                new FeatureDefinition(nameof(Features.IntegratedIdentityAssistant), true),
                new FeatureDefinition(nameof(Features.IntegratedFirewallSdk), false),
                new FeatureDefinition(nameof(Features.IntegratedIntruderProtection), false),
                new FeatureDefinition(nameof(Features.IntegratedAppStore), true),
                new FeatureDefinition(nameof(Features.SchedulerImporterEnabled), true),
                new FeatureDefinition(nameof(Features.ZalneTiaEdition), false, isIncludedInIntegratedAll: false),
                new FeatureDefinition(nameof(Features.LimitSentryEvents), true),
                new FeatureDefinition(nameof(Features.AvProBackgroundScanNotificationEnabled), false, isIncludedInIntegratedAll: false),
                new FeatureDefinition(nameof(Features.TrialLicenseNotificationEnabled), false, isIncludedInIntegratedAll: false),
                new FeatureDefinition(nameof(Features.NcpLicenseRenewal), true, isIncludedInIntegratedAll: false),
                new FeatureDefinition(nameof(Features.NcpExperimentsEnabled), true, isIncludedInIntegratedAll: false),
                new FeatureDefinition(nameof(Features.NcpEventBasedMessagingEnabled), true, isIncludedInIntegratedAll: false),
                new FeatureDefinition(nameof(Features.NcpSmartScanEventBasedMessagingEnabled), false, isIncludedInIntegratedAll: false),
                new FeatureDefinition(nameof(Features.NcpVpnEventBasedMessagingEnabled), true, isIncludedInIntegratedAll: false),
                new FeatureDefinition(nameof(Features.NcpDailyEvent), true, isIncludedInIntegratedAll: false),
                new FeatureDefinition(nameof(Features.NcpUserActivityProductEvent), true, isIncludedInIntegratedAll: false),
                new FeatureDefinition(nameof(Features.UpdateUnknownUsCompliantUserEnabled), true),
                new FeatureDefinition(nameof(Features.Sha2UpdatePageEnabled), true),
                new FeatureDefinition(nameof(Features.SmartScanTrackingCookiesOnly), true),
                new FeatureDefinition(nameof(Features.SmartScanFirewallEnabled), true),
                new FeatureDefinition(nameof(Features.LansazoSmartScan), false, isIncludedInIntegratedAll: false),
                new FeatureDefinition(nameof(Features.EppRepairFlowEnabled), true),
                new FeatureDefinition(nameof(Features.FallbackUpdaterSupport), true),
                new FeatureDefinition(nameof(Features.EnableIntegratedFirewall), true),
                new FeatureDefinition(nameof(Features.CascadingIpms), false),
                new FeatureDefinition(nameof(Features.AvDetectionQuickScanEnabled), true),
                new FeatureDefinition(nameof(Features.FirewallAppAllowedNotification), false, isIncludedInIntegratedAll: false),
                new FeatureDefinition(nameof(Features.DalrotiaClientMigration), false, isIncludedInIntegratedAll: false),
                new FeatureDefinition(nameof(Features.RtpBanner), true, isIncludedInIntegratedAll: false),
                new FeatureDefinition(nameof(Features.SmartScanScheduler), true, isIncludedInIntegratedAll: false),
                new FeatureDefinition(nameof(Features.SmartScanSchedulerOnResultScreenTop), true, isIncludedInIntegratedAll: false),
                new FeatureDefinition(nameof(Features.SmartScanResolveTrialFlowPopup), true, isIncludedInIntegratedAll: false),
                new FeatureDefinition(nameof(Features.SmartScanTrialOnDashboard), true, isIncludedInIntegratedAll: false),
                new FeatureDefinition(nameof(Features.SmartScanResolveTrialFlowPopupWithPaidFixes), true, isIncludedInIntegratedAll: false),
                new FeatureDefinition(nameof(Features.PromoteProProductInSmartScanUpsell), true, isIncludedInIntegratedAll: false),
                new FeatureDefinition(nameof(Features.UseGetProUpsellButton), true, isIncludedInIntegratedAll: false)
            };
        }
    }

    /// <summary>
    /// Immutable apart from FeatureName: the default value and the IntegratedAll flag are set once
    /// in the constructor and have no setters.
    /// </summary>
    public class FeatureDefinition
    {
        public string FeatureName { get; set; }

        /// <summary>
        /// The on/off value given at construction, for example false for IntegratedBackup and true
        /// for IntegratedInbox.
        /// </summary>
        public bool DefaultValue { get; }

        /// <summary>
        /// True for every definition built without the third argument, and false only where the
        /// provider passes isIncludedInIntegratedAll: false.
        /// </summary>
        public bool IsIncludedInIntegratedAll { get; }

        /// <summary>
        /// featureName is stored as given, with no null or empty check. isIncludedInIntegratedAll
        /// is optional and defaults to true, so only opting out needs the third argument.
        /// </summary>
        public FeatureDefinition(string featureName, bool defaultValue, bool isIncludedInIntegratedAll = true)
        {
            this.FeatureName = featureName;
            this.DefaultValue = defaultValue;
            this.IsIncludedInIntegratedAll = isIncludedInIntegratedAll;
        }
    }
}
