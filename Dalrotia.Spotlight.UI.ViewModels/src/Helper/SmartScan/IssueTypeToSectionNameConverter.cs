/*
 * Maps each supported IssueType to the snake_case name used as a section key in the smart scan
 * results payload. SmartScanResultsPayloadProvider in this document calls it for every issue type
 * it groups.
 */
using System;

using Dalrotia.Spotlight.Common.Interface.Issues;

using DryIocAttributes;
using DryIoc;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper.SmartScan
{
    [ExportEx(typeof(IIssueTypeToSectionNameConverter))]
    internal sealed class IssueTypeToSectionNameConverter : IIssueTypeToSectionNameConverter
    {
        public string GetSectionName(IssueType issueType)
        {
            // Eleven issue types are mapped. Any other value, including an enum member with no
            // case here or an undefined numeric value, falls through to the exception.
            switch (issueType)
            {
                case IssueType.Malware:
                    return "malware";

                case IssueType.JunkFiles:
                    return "junk_files";

                case IssueType.RegistryIssues:
                    return "registry_issues";

                case IssueType.StartupIssues:
                    return "startup_issues";

                case IssueType.BrowserCookies:
                    return "browser_cookies";

                case IssueType.PrivacySettings:
                    return "privacy_settings";

                case IssueType.UnsecureWifi:
                    return "unsecure_wifi";

                case IssueType.OutdatedSoftware:
                    return "outdated_software";

                case IssueType.BrowserCredentials:
                    return "browser_credentials";

                case IssueType.IdentityAssistantInactive:
                    return "identity_assistant_inactive";

                case IssueType.DalrotiaFirewallDisabled:
                    return "dalrotia_firewall_disabled";
            }

            // The exception leaves this method uncaught and propagates out of
            // SmartScanResultsPayloadProvider.GetPayload.
            throw new NotSupportedException($"Issue type ({issueType}) is not supported as payload section");
        }
    }
}
