using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Issues;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.SmartScanFindings
{
    /// <summary>
    /// The quick check's split of the issue types into the free scans and the advanced (paid)
    /// ones, and its own text keys (LansazoSmartScanResults{Name}...) for the findings.
    /// </summary>
    public class LansazoFindingsDefinitions : FindingsDefinitions
    {
        public static readonly IReadOnlyList<IssueType> FreeScans = new[]
        {
            IssueType.Malware,
            IssueType.JunkFiles,
            IssueType.RegistryIssues,
            IssueType.BrowserCookies,
            IssueType.UnsecureWifi
        };

        public static readonly IReadOnlyList<IssueType> AdvancedScans = new[]
        {
            IssueType.OutdatedSoftware,
            IssueType.StartupIssues,
            IssueType.PrivacySettings,
            IssueType.IdentityAssistantInactive
        };

        private static readonly Dictionary<IssueType, string> CategoryNameIds = new Dictionary<IssueType, string>
        {
            [IssueType.BrowserCookies] = "LansazoSmartScanResultsBrowserCookies",
            [IssueType.BrowserCredentials] = "LansazoSmartScanResultsBrowserCredentials",
            [IssueType.DalrotiaFirewallDisabled] = "LansazoSmartScanResultsDalrotiaFirewallDisabled",
            [IssueType.IdentityAssistantInactive] = "LansazoSmartScanResultsIdentityAssistant",
            [IssueType.JunkFiles] = "LansazoSmartScanResultsJunk",
            [IssueType.ClutterWasted] = "LansazoSmartScanResultsJunk",
            [IssueType.UnsecureWifi] = "LansazoSmartScanResultsNetwork",
            [IssueType.OutdatedSoftware] = "LansazoSmartScanResultsOutdatedApps",
            [IssueType.PrivacySettings] = "LansazoSmartScanResultsPrivacySettings",
            [IssueType.RegistryIssues] = "LansazoSmartScanResultsRegistry",
            [IssueType.StartupIssues] = "LansazoSmartScanResultsStartup"
        };

        /// <summary>
        /// Findings counted in bytes; the others are counted in items.
        /// </summary>
        private static readonly IssueType[] SizeIssueTypes = { IssueType.JunkFiles, IssueType.ClutterWasted };

        /// <summary>
        /// Findings listed by subcategory on the details page.
        /// </summary>
        private static readonly IssueType[] SubCategoryIssueTypes = { IssueType.JunkFiles, IssueType.ClutterWasted, IssueType.RegistryIssues, IssueType.BrowserCookies };

        /// <summary>
        /// The advanced scans a free user is told about (they have LansazoSmartScanPotential
        /// texts): the paid scans and the junk beyond the free amount.
        /// </summary>
        public static IEnumerable<IssueType> GetPotentialIssuesList()
        {
            return AdvancedScans.Concat(new[] { IssueType.JunkFiles });
        }

        public override string GetCategoryNameLocId(IssueType issueType)
        {
            return CategoryNameIds.TryGetValue(issueType, out var locId) ? locId : base.GetCategoryNameLocId(issueType);
        }

        public string GetSelectionLocId(IssueType issueType, bool allSelected)
        {
            if (allSelected)
            {
                return "LansazoSmartScanResultAllSelected";
            }

            return SizeIssueTypes.Contains(issueType) ? "LansazoSmartScanResultSizeSelected" : "LansazoSmartScanResultItemsSelected";
        }

        public string GetSubCatSelectionLocId(IssueType issueType)
        {
            if (!SubCategoryIssueTypes.Contains(issueType))
            {
                return string.Empty;
            }

            return SizeIssueTypes.Contains(issueType) ? "LansazoSmartScanResultSubCatSizeSelected" : "LansazoSmartScanResultSubCatItemsSelected";
        }
    }
}
