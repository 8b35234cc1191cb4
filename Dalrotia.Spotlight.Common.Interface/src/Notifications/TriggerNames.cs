/*
 * Holds the string keys that name notification triggers as compile-time constants, so they can
 * appear in switch cases and attribute arguments. Because they are const, their values are copied
 * into the code that uses them, and a changed value reaches a dependent assembly only when that
 * assembly is rebuilt. Values are lowercase snake_case, and many share a prefix by feature, such
 * as vpn_, rtp_, firewall_ and epp_repair_.
 */
namespace Dalrotia.Spotlight.Common.Interface.Notifications
{
    public static class TriggerNames
    {
        public const string RestartRequired = "restart_required";
        public const string VpnTrafficLimitReached = "vpn_traffic_limit_reached";
        public const string VpnUnsafeWifiDetected = "vpn_unsafe_wifi_detected";
        public const string VpnIpExposed = "vpn_ip_exposed";
        public const string VpnKillswitch = "vpn_killswitch";
        /// <summary>
        /// The value carries a spotlight_ prefix that the constant name lacks.
        /// </summary>
        public const string WeeklyMarketingMessage = "spotlight_weekly_marketing_message";
        public const string TrialMarketingMessage = "trial_marketing_message";
        /// <summary>
        /// Ends with a slash and is a prefix, not a full name; callers append to it.
        /// </summary>
        public const string LicenseExpirationPrefix = "license_expiration/";

        public const string RealTimeProtectionIssuesDetected = "rtp_issues_detected";
        public const string RealTimeProtectionRebootNeeded = "rtp_reboot_needed";
        public const string RealTimeProtectionRescueMediumNeeded = "rtp_rescue_medium_needed";
        public const string RealTimeProtectionBehaviorDetection = "rtp_behavior_detection";
        public const string RealTimeProtectionBehaviorDetectionAllowed = "rtp_behavior_detection_allowed";

        public const string AmsiDetection = "amsi_detection";

        /// <summary>
        /// Starts with multiple_ rather than rtp_, unlike the single-issue rtp_ triggers above.
        /// </summary>
        public const string MultipleRealTimeProtectionIssuesDetected = "multiple_rtp_issues_detected";

        public const string EppUsbDeviceAttached = "epp_usb_device_attached";

        public const string Ncp = "ncp";

        public const string DeniedDomainBlocked = "denied_domain_blocked";
        public const string UnsafeWebsiteBlocked = "unsafe_website_blocked";
        public const string DomainUnblocked = "domain_unblocked";
        public const string DomainAllowed = "domain_allowed";
        public const string UnsafeConnectionBlocked = "unsafe_connection_blocked";
        public const string MaliciousDownloadBlocked = "malicious_download_blocked";
        public const string MaliciousDownloadAllowed = "malicious_download_allowed";
        public const string EmbargoMessage = "embargo_message";
        public const string FirewallAppTemporarilyBlocked = "firewall_app_temporarily_blocked";
        public const string FirewallAppAllowed = "firewall_app_allowed";
        public const string FirewallAppBlocked = "firewall_app_blocked";
        public const string FirewallIntruderProtectionAlert = "firewall_intruder_protection_alert";
        public const string FirewallIntruderProtectionMultipleDetectionAlert = "firewall_intruder_protection_multiple_detection_alert";
        public const string FirewallIntruderProtectionAttacksBlocked = "firewall_intruder_protection_attacks_blocked";

        public const string EppRepairInProgress = "epp_repair_in_progress";
        public const string EppRepairFailed = "epp_repair_failed";
        public const string EppRepairSucceeded = "epp_repair_succeeded";

        public const string EppRepairRebootRequired = "epp_repair_reboot_required";

        /// <summary>
        /// The value is smartscan_in_progress, without the Scheduled wording of the constant name.
        /// </summary>
        public const string ScheduledSmartScanInProgress = "smartscan_in_progress";
    }
}
