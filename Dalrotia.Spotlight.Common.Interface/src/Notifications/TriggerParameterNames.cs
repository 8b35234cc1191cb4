/*
 * Names the parameter keys sent with notification triggers, grouped by feature. Several keys
 * repeat across groups: Id serves behavior detection and both firewall rule kinds, and MalwareName
 * serves real-time protection and AMSI. A key alone therefore doesn't tell which feature set it.
 */
namespace Dalrotia.Spotlight.Common.Interface.Notifications
{
    public static class TriggerParameterNames
    {
        public const string RealTimeProtectionMalwareName = "MalwareName";
        public const string RealTimeProtectionFilePath = "FilePath";

        public const string WebProtectionThreatType = "Type";
        public const string MultipleRtpIssuesDetectedThreats = "Threats";

        // Web protection
        public const string WebProtectionDomain = "Domain";
        public const string WebProtectionAllowDomainUnblock = "AllowUnblock";

        // Unsafe connection blocked
        public const string WebProtectionCertificateThumbprint = "Thumbprint";

        /// <summary>
        /// Unlike the other keys, this one repeats the full constant name.
        /// </summary>
        public const string RebootRequiredIsSecondNotification = "RebootRequiredIsSecondNotification";

        // Behavior based detection
        public const string BehaviorBasedDetectionId = "Id";
        public const string BehaviorBasedDetectionMalware = "Malware";
        public const string BehaviorBasedDetectionFile = "File";
        public const string BehaviorBasedDetectionParent = "Parent";
        public const string BehaviorBasedDetectionTrigger = "Trigger";

        public const string AmsiDetectionDataFile = "DataFile";
        public const string AmsiDetectionMalwareName = "MalwareName";

        // AV
        public const string AvScanRootPath = "RootPath";
        public const string AvVolumeName = "VolumeName";
        public const string AvScanName = "ScanName";

        // AV USB stick attached
        public const string AvUsbSerialNumber = "UsbSerialNumber";

        /// <summary>
        /// Firewall app and IP rule keys both use Id; read them together with the trigger that
        /// carried them.
        /// </summary>
        public const string FirewallAppRuleId = "Id";
        public const string FirewallAppRuleName = "Name";
        public const string FirewallAppRulePath = "Path";
        public const string FirewallAppUpdated = "Updated";
        public const string FirewallAppTrustLevel = "TrustLevel";
        public const string FirewallAutoAllowTrustedApps = "AutoAllowTrustedApps";
        public const string FirewallIpRuleId = "Id";
        public const string FirewallIpRuleIpAddress = "IpAddress";
        public const string FirewallIpRuleConnectionName = "ConnectionName";
        public const string FirewallIpRuleNetworkId = "NetworkId";

    }
}
