/*
 * Builds the smart scan section of product event payloads as a dictionary of named figures. Both
 * public GetProperties overloads go through GetSmartScanProperties. One overload takes findings
 * from the caller. The other reads the latest background scan findings and tags the result with
 * PayloadSection.SmartScan. Each per-type figure comes from the findings data extractor, which
 * sums finding values for one issue type. total_issues instead counts the findings that the
 * extractor's HasIssue accepts.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Service.Core.Services.Scanner;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Interface;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.Notifications.BackgroundScan
{
    /// <summary>
    /// Exported under two interfaces: one builds a payload from given findings, the other from the
    /// latest stored scan results for user activity data.
    /// </summary>
    [ExportEx(typeof(IUserActivityPayloadProvider))]
    [ExportEx(typeof(ISmartScanPayloadProvider))]
    internal sealed class SmartScanPayloadProvider : IUserActivityPayloadProvider, ISmartScanPayloadProvider
    {
        private readonly IFindingsDataExtractor _findingsDataExtractor;
        private readonly IBackgroundScanResultProvider _scanResults;

        public SmartScanPayloadProvider(IFindingsDataExtractor findingsDataExtractor, IBackgroundScanResultProvider scanResults)
        {
            _findingsDataExtractor = findingsDataExtractor;
            _scanResults = scanResults;
        }

        /// <summary>
        /// Findings are used as given, with no filtering by severity. As a result, the per-type
        /// figures include findings that HasIssue rejects, such as those with Severity.None, while
        /// total_issues leaves them out.
        /// </summary>
        public IReadOnlyDictionary<string, object> GetProperties(IReadOnlyCollection<Finding> findings)
        {
            return GetSmartScanProperties(findings);
        }

        public (PayloadSection, IReadOnlyDictionary<string, object>) GetProperties()
        {
            // With no stored results the payload is still built, with every count at 0 and
            // total_issues at 0.
            var findings = _scanResults.GetFindings().ValueOr(Enumerable.Empty<Finding>());
            // ToArray turns the sequence into an array, which fits the IReadOnlyCollection
            // parameter.
            return (PayloadSection.SmartScan, GetSmartScanProperties(findings.ToArray()));
        }

        private IReadOnlyDictionary<string, object> GetSmartScanProperties(IReadOnlyCollection<Finding> findings)
        {
            // All values except the localized size are sent as strings, so counts reach the
            // backend as text, not numbers.
            return new Dictionary<string, object>
            {
                {"total_issues", findings.Count(_findingsDataExtractor.HasIssue).ToString()},
                {"outdated_apps_count", _findingsDataExtractor.GetOutdatedAppsCount(findings).ToString()},
                {"junk_files_size_megabytes", _findingsDataExtractor.GetJunkFilesSizeInMegabyte(findings).ToString()},
                {"junk_files_size_localized", _findingsDataExtractor.GetJunkFilesSizeLocalized(findings)},
                {"malware_count", GetIssueTypeCount(findings, IssueType.Malware)},
                {"registry_issues_count", GetIssueTypeCount(findings, IssueType.RegistryIssues)},
                {"startup_issues_count", GetIssueTypeCount(findings, IssueType.StartupIssues)},
                {"browser_cookies_count", GetIssueTypeCount(findings, IssueType.BrowserCookies)},
                {"privacy_settings_count", GetIssueTypeCount(findings, IssueType.PrivacySettings)},
                {"unsecure_wifi_count", GetIssueTypeCount(findings, IssueType.UnsecureWifi)},
                {"browser_credentials_count", GetIssueTypeCount(findings, IssueType.BrowserCredentials)}
            };
        }

        /// <summary>
        /// Returns a sum of finding values, not a number of findings. For example, two malware
        /// findings with values 1 and 3 give "4", not "2".
        /// </summary>
        private string GetIssueTypeCount(IReadOnlyCollection<Finding> findings, IssueType issueType)
        {
            return _findingsDataExtractor.GetIssueTypeCount(findings, issueType).ToString();
        }
    }
}
