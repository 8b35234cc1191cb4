/*
 * Turns a sequence of scan findings into telemetry statistics objects: a detailed one with a count
 * and a found flag per issue type plus a firewall flag, and a plain one with counts only. Each
 * method creates a new statistics object, walks the findings once and routes each finding by its
 * IssueType to the matching property. Junk file sizes arrive in bytes and are converted to
 * megabytes in both methods. The two methods share only the static logger, which they use to warn
 * when the input is null, and they keep no other state, so they can be called in any order.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Serilog;

namespace Dalrotia.Spotlight.Common.Utils
{
    public static class TelemetryHelper
    {
        /// <summary>
        /// Created once for the class and shared by both methods; it is used only for the
        /// null-input warnings.
        /// </summary>
        private static readonly ILogger Logger = LoggerFactory.GetLogger(typeof (TelemetryHelper), Component.Default);

        /// <summary>
        /// Later findings of the same IssueType overwrite earlier ones. Types not listed are
        /// ignored, and a null input gives default statistics.
        /// </summary>
        public static DetailedScanStatistics GetDetailedScanStatistics(IEnumerable<Finding> findings)
        {
            // Issue types with no matching finding keep whatever values the new object starts
            // with.
            var stat = new DetailedScanStatistics();
            // Only a null sequence is logged; an empty sequence returns the same untouched object
            // without a warning.
            if (findings == null)
            {
                Logger.Warning("No findings in detailed scan statistics");
                return stat;
            }

            foreach (var finding in findings)
            {
                switch (finding.IssueType)
                {
                    case IssueType.Malware:
                        stat.MalwareAmount = finding.Value;
                        // The flag is derived from Value, not from the mere presence of a finding,
                        // so a finding with Value 0 reports the type as not found.
                        stat.MalwareFound = finding.Value != 0;
                        break;
                    // The size is divided by 1024 twice, so 3145728 bytes become 3 megabytes.
                    case IssueType.JunkFiles:
                        // junk files size is in bytes
                        // we send it in MB to the NAS
                        stat.JunkFilesAmountInMb = finding.Value / 1024 / 1024;
                        // The flag tests the byte count before conversion, not the megabyte
                        // figure.
                        stat.JunkFilesFound = finding.Value != 0;
                        break;
                    case IssueType.RegistryIssues:
                        stat.RegistryIssuesAmount = finding.Value;
                        stat.RegistryIssuesFound = finding.Value != 0;
                        break;
                    case IssueType.StartupIssues:
                        stat.StartupIssuesAmount = finding.Value;
                        stat.StartupIssuesFound = finding.Value != 0;
                        break;
                    case IssueType.BrowserCookies:
                        stat.BrowserCookiesAmount = finding.Value;
                        stat.BrowserCookiesFound = finding.Value != 0;
                        break;
                    case IssueType.PrivacySettings:
                        stat.PrivacySettingsAmount = finding.Value;
                        stat.PrivacySettingsFound = finding.Value != 0;
                        break;
                    case IssueType.UnsecureWifi:
                        stat.UnsecureWifiAmount = finding.Value;
                        stat.UnsecureWifiFound = finding.Value != 0;
                        break;
                    case IssueType.OutdatedSoftware:
                        stat.OutdatedSoftwareAmount = finding.Value;
                        stat.OutdatedSoftwareFound = finding.Value != 0;
                        break;
                    case IssueType.BrowserCredentials:
                        stat.BrowserCredentialsAmount = finding.Value;
                        stat.BrowserCredentialsFound = finding.Value != 0;
                        break;
                    case IssueType.DalrotiaFirewallDisabled:
                        // Only a flag is sent for this type; the count is not kept.
                        stat.DalrotiaFirewallDisabled = finding.Value != 0;
                        break;
                }
            }

            // A new object is built on every call, so callers never share results.
            return stat;
        }

        /// <summary>
        /// Same mapping as GetDetailedScanStatistics but without the Found flags and the firewall
        /// entry; the two switches must be kept in step when a new IssueType is added.
        /// </summary>
        public static ScanStatistics GetScanStatistics(IEnumerable<Finding> findings)
        {
            var stat = new ScanStatistics();
            // As in the detailed method, only null is logged and an empty sequence silently
            // returns the untouched object.
            if (findings == null)
            {
                Logger.Warning("No findings in scan statistics");
                return stat;
            }

            foreach (var finding in findings)
            {
                // DalrotiaFirewallDisabled has no case here, so findings of that type leave this
                // object unchanged, as does any other unlisted type.
                switch (finding.IssueType)
                {
                    case IssueType.Malware:
                        stat.MalwareAmount = finding.Value;
                        break;
                    // Uses the same byte-to-megabyte conversion as the detailed method, but no
                    // flag records whether any junk was found.
                    case IssueType.JunkFiles:
                        // junk files size is in bytes
                        // we send it in MB to the NAS
                        stat.JunkFilesAmountInMb = finding.Value / 1024 / 1024;
                        break;
                    case IssueType.RegistryIssues:
                        stat.RegistryIssuesAmount = finding.Value;
                        break;
                    case IssueType.StartupIssues:
                        stat.StartupIssuesAmount = finding.Value;
                        break;
                    case IssueType.BrowserCookies:
                        stat.BrowserCookiesAmount = finding.Value;
                        break;
                    case IssueType.PrivacySettings:
                        stat.PrivacySettingsAmount = finding.Value;
                        break;
                    case IssueType.UnsecureWifi:
                        stat.UnsecureWifiAmount = finding.Value;
                        break;
                    case IssueType.OutdatedSoftware:
                        stat.OutdatedSoftwareAmount = finding.Value;
                        break;
                    case IssueType.BrowserCredentials:
                        stat.BrowserCredentialsAmount = finding.Value;
                        break;
                }
            }

            return stat;
        }
    }
}
