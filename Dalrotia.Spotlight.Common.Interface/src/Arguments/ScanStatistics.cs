/*
 * Totals from a system scan as unsigned 64-bit counts per issue category, plus a derived type that
 * adds per-category found flags, privacy text and identity and firewall details. Every property
 * carries a DataMember name in snake_case. No value is computed in these classes; whoever fills
 * them sets each property.
 */
using System;
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class ScanStatistics
    {
        [DataMember(Name = "malware_amount")] public ulong MalwareAmount { get; set; }

        /// <summary>
        /// Unlike the other totals, this one is a size in megabytes, not a count of items.
        /// </summary>
        [DataMember(Name = "junk_file_amount_in_mb")] public ulong JunkFilesAmountInMb { get; set; }

        [DataMember(Name = "registry_issues_amount")] public ulong RegistryIssuesAmount { get; set; }

        [DataMember(Name = "startup_issues_amount")] public ulong StartupIssuesAmount { get; set; }

        [DataMember(Name = "browser_cookies_amount")]
        public ulong BrowserCookiesAmount { get; set; }

        [DataMember(Name = "privacy_settings_amount")]
        public ulong PrivacySettingsAmount { get; set; }

        [DataMember(Name = "unsecure_wifi_amount")]
        public ulong UnsecureWifiAmount { get; set; }

        [DataMember(Name = "outdated_software_amount")]
        public ulong OutdatedSoftwareAmount { get; set; }

        [DataMember(Name = "browser_credentials_amount")]
        public ulong BrowserCredentialsAmount { get; set; }
    }

    /// <summary>
    /// Extends ScanStatistics so one object carries both counts and flags; the flags are stored
    /// separately and not derived from the counts here, so a caller must set both.
    /// </summary>
    [Serializable]
    public class DetailedScanStatistics : ScanStatistics
    {
        /// <summary>
        /// Each of the nine found flags in this class pairs with the count of the same category in
        /// the base class.
        /// </summary>
        [DataMember(Name = "browser_credentials_found")]
        public bool BrowserCredentialsFound { get; set; }

        /// <summary>
        /// AvScanStatistics uses the same key "malware_found" for an int count, whereas here it
        /// holds a bool.
        /// </summary>
        [DataMember(Name = "malware_found")]
        public bool MalwareFound { get; set; }

        [DataMember(Name = "junk_files_found")]
        public bool JunkFilesFound { get; set; }

        [DataMember(Name = "registry_issues_found")]
        public bool RegistryIssuesFound { get; set; }

        [DataMember(Name = "startup_issues_found")]
        public bool StartupIssuesFound { get; set; }

        [DataMember(Name = "browser_cookies_found")]
        public bool BrowserCookiesFound { get; set; }

        [DataMember(Name = "privacy_settings_found")]
        public bool PrivacySettingsFound { get; set; }

        [DataMember(Name = "outdated_software_found")]
        public bool OutdatedSoftwareFound { get; set; }

        [DataMember(Name = "unsecure_wifi_found")]
        public bool UnsecureWifiFound { get; set; }

        /// <summary>
        /// Privacy profile and privacy mode are free text; no fixed set of values is defined here.
        /// </summary>
        [DataMember(Name = "privacy_profile")] public string PrivacyProfile { get; set; }

        [DataMember(Name = "privacy_mode")] public string PrvacyMode { get; set; }

        /// <summary>
        /// The identity assistant members are nullable, so null marks a value that was not
        /// supplied, distinct from zero or false.
        /// </summary>
        [DataMember(Name = "identity_assistant_breach_amount")]
        public int? IdentityAssistantBreachAmount { get; set; }

        [DataMember(Name = "identity_assistant_breach_found")]
        public bool? IdentityAssistantBreachFound { get; set; }

        [DataMember(Name = "identity_assistant_scan_email_source")]
        public string IdentityAssistantScanEmailSource { get; set; }

        [DataMember(Name = "identity_assistant_state")]
        public string IdentityAssistantState { get; set; }

        [DataMember(Name = "identity_assistant_feature_enabled")]
        public bool? IdentityAssistantFeatureEnabled { get; set; }

        /// <summary>
        /// Also nullable, so an unknown firewall state stays null rather than false.
        /// </summary>
        [DataMember(Name = "dalrotia_firewall_disabled")]
        public bool? DalrotiaFirewallDisabled { get; set; }
    }
}
