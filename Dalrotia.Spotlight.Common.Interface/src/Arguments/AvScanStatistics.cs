/*
 * Counters and flags from an antivirus scan: malware found, files scanned, threats fixed and
 * quarantined, threat names as one string, and whether a rescue medium or a restart is needed.
 * Each property has a DataMember name in snake_case.
 */
using System;
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class AvScanStatistics
    {
        [DataMember(Name = "malware_found")] public int MalwareFound { get; set; }

        [DataMember(Name = "files_scanned")] public int FilesScanned { get; set; }

        [DataMember(Name = "threats_fixed")] public int ThreatsFixed { get; set; }

        [DataMember(Name = "threats_quarantine")] public int ThreatsQuarantine { get; set; }

        [DataMember(Name = "threat_names")] public string ThreatNames { get; set; }

        [DataMember(Name = "rescue_medium_needed")]
        public bool RescueMediumNeeded { get; set; }

        [DataMember(Name = "restart_required")]
        public bool RestartRequired { get; set; }
    }
}
