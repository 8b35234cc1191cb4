/*
 * Holds static lookup tables from IssueType to its category, to its name localization id and to
 * its description localization id. The category table is written as category-to-types for
 * readability and inverted at type initialization into a type-to-category dictionary. ToDictionary
 * throws if one type is listed under two categories, and that failure surfaces when the type is
 * first used. A category lookup falls back to Unknown for an unlisted type, but both id lookups
 * use the indexer and throw KeyNotFoundException. Callers treat name ids as prefixes and append
 * suffixes such as a Pluralize count, "Done", "PartialSelection" or "ZeroSize".
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Issues;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.SmartScanFindings
{
    public class FindingsDefinitions
    {
        /// <summary>
        /// Inversion: SelectMany flattens each (category, types) pair into (type, category) tuples,
        /// so ClutterWasted, for example, maps to Speedups. A type listed twice would make
        /// ToDictionary throw.
        /// </summary>
        private static readonly IReadOnlyDictionary<IssueType, IssueCategory> IssueCategories =
            new Dictionary<IssueCategory, IssueType[]>
            {
                [IssueCategory.Threats] = new[]
                {
                    IssueType.SecurityActive, 
                    IssueType.ThreatCached
                },
                
                [IssueCategory.UnsafeSettings] = new []
                {
                    IssueType.FirewallActive,
                    IssueType.ConfigUpdate
                },

                [IssueCategory.Cleanup] = new[]
                {
                    IssueType.PrivacyCached,
                    IssueType.PrivacyInstalled,
                    IssueType.PrivacyWifi,
                    IssueType.PrivacyDocHistory, 
                    IssueType.PrivacySearch,
                    IssueType.StoragePerformance,
                },

                [IssueCategory.Speedups] = new[]
                {
                    IssueType.HardDiskSpace,
                    IssueType.ClutterWasted,
                    IssueType.ClutterDuplFilesBrowser,
                    IssueType.ClutterInstaller,
                    IssueType.ClutterPersonal,
                    IssueType.ClutterDuplFilesPersonal,
                },

                [IssueCategory.PerformanceImpact] = new[]
                {
                    IssueType.Performance, 
                    IssueType.VulnerableBrowser
                }
            }.SelectMany(pair => pair.Value.Select(type => (type, pair.Key)))
                .ToDictionary(pair => pair.type, pair => pair.Key);

        /// <summary>
        /// Description ids are formatted with the finding's formatted value by
        /// FindingViewModelBase.Description.
        /// </summary>
        private static readonly Dictionary<IssueType, string> CategoryDescriptionIds = new Dictionary<IssueType, string>
        {
            [IssueType.StoragePerformance] = "ResultStorageHealthDPrefix",
            [IssueType.PrivacyCached] = "ResultPrivacyCachedDPrefix",
            [IssueType.PrivacyWifi] = "ResultPrivacyWifiDPrefix",
            [IssueType.PrivacySearch] = "ResultPrivacySearchDPrefix",
            [IssueType.PrivacyDocHistory] = "ResultPrivacyDocHistoryDPrefix",
            [IssueType.PrivacyInstalled] = "ResultPrivacyInstalledProgramsDPrefix",
            [IssueType.ClutterWasted] = "SmartscanResultsClutterWastedD",
            [IssueType.ClutterDuplFilesBrowser] = "SmartscanResultsClutterDuplFilesBrowserD",
            [IssueType.ClutterInstaller] = "SmartscanResultsClutterInstallerD",
            [IssueType.ClutterPersonal] = "SmartscanResultsClutterPersonalD",
            [IssueType.ClutterDuplFilesPersonal] = "SmartscanResultsClutterDuplFilesD",
            [IssueType.HardDiskSpace] = "SmartscanResultDiskFullD",
            [IssueType.Performance] = "SmartscanResultPerformanceIssueD",
            [IssueType.VulnerableBrowser] = "SmartscanResultVulnerableBrowserD",
            [IssueType.ThreatCached] = "ResultsThreatCachedD",
            [IssueType.SecurityActive] = "SmartscanResultMissingProtection_D",
            [IssueType.FirewallActive] = "SmartScanResultFirewallIssueD",
            [IssueType.ConfigUpdate] = "SmartScanResultConfigUpdateD",
        };

        /// <summary>
        /// Name ids are key prefixes. For example, ClutterWasted with Value 3 becomes
        /// "SmartscanResultsClutterWastedPrefixMore" after Pluralize, and fixed findings insert
        /// "Done" before the count.
        /// </summary>
        private static readonly Dictionary<IssueType, string> CategoryNameIds = new Dictionary<IssueType, string>
        {
            [IssueType.StoragePerformance] = "ResultStorageHealthPrefix",
            [IssueType.PrivacyCached] = "ResultPrivacyCachedPrefix",
            [IssueType.PrivacyWifi] = "ResultPrivacyWifiPrefix",
            [IssueType.PrivacySearch] = "ResultPrivacySearchPrefix",
            [IssueType.PrivacyDocHistory] = "ResultPrivacyDocHistoryPrefix",
            [IssueType.PrivacyInstalled] = "ResultPrivacyInstalledProgramsPrefix",
            [IssueType.ClutterWasted] = "SmartscanResultsClutterWastedPrefix",
            [IssueType.ClutterDuplFilesBrowser] = "SmartscanResultsClutterDuplFilesBrowserPrefix",
            [IssueType.ClutterInstaller] = "SmartscanResultsClutterInstallerPrefix",
            [IssueType.ClutterPersonal] = "SmartscanResultsClutterPersonalPrefix",
            [IssueType.ClutterDuplFilesPersonal] = "SmartscanResultsClutterDuplFilesPrefix",
            [IssueType.HardDiskSpace] = "SmartscanResultDiskFullPrefix",
            [IssueType.Performance] = "SmartscanResultPerformanceIssuePrefix",
            [IssueType.VulnerableBrowser] = "SmartscanResultVulnerableBrowserPrefix",
            [IssueType.ThreatCached] = "ResultsThreatCachedPrefix",
            [IssueType.SecurityActive] = "SmartscanResultMissingProtectionPrefix",
            [IssueType.FirewallActive] = "SmartScanResultFirewallIssuePrefix",
            [IssueType.ConfigUpdate] = "SmartScanResultConfigUpdatePrefix",
        };

        public static IssueCategory GetCategoryOf(IssueType issueType)
        {
            // Returns Unknown instead of throwing for a type absent from the table.
            return IssueCategories.GetValueOrDefault(issueType, IssueCategory.Unknown);
        }

        /// <summary>
        /// This is a virtual instance method, unlike the other two static lookups, so a derived
        /// class can supply different name ids.
        /// </summary>
        public virtual string GetCategoryNameLocId(IssueType issueType)
        {
            return CategoryNameIds[issueType];
        }

        /// <summary>
        /// Throws for a type absent from the description table.
        /// </summary>
        public static string GetCategoryDescriptionLocId(IssueType issueType)
        {
            return CategoryDescriptionIds[issueType];
        }
    }
}
