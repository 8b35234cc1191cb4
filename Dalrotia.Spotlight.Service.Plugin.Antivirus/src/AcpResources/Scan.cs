/*
 * Defines the data contracts for the scan lifecycle: starting and cancelling a scan, querying its
 * status and detections, applying a clean action, and describing scan profiles. Several requests
 * derive from ScanId, so every message about a running scan carries the same "scan_id" key.
 * ScanStatus returns its detections as AcpScanStatusDetectionItem entries, each tagged with a
 * DetectionStatus. Many request members have property initializers, so a request built with new
 * already holds its usual values and the caller sets only the paths or the scan id.
 */
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.AcpResources
{
    #region Start, Control and Stop the scan

    /// <summary>
    /// Data representation of a Scan request.
    /// </summary>
    [DataContract]
    public class Scan
    {
        /// <summary>
        /// Only Paths has no default; the other members of a new Scan already hold the on-demand,
        /// user-triggered values and the client identity.
        /// </summary>
        [DataMember(Name = "paths")]
        public string[] Paths { get; set; }

        [DataMember(Name = "scan_type")]
        public string ScanType { get; set; } = "on_demand_scan";

        [DataMember(Name = "scan_mode")]
        public string ScanMode { get; set; } = "user-triggered";

        [DataMember(Name = "client_name")]
        public string ClientName { get; set; } = "SpotlightUI";

        [DataMember(Name = "client_host")]
        public string ClientHost { get; set; } = "SpotlightUIHost";
    }

    /// <summary>
    /// Data representation for a ScanCancel request.
    /// </summary>
    [DataContract]
    public class ScanCancel
    {
        /// <summary>
        /// Defaults to "abort"; ScanId must be set explicitly because it is otherwise 0.
        /// </summary>
        [DataMember(Name = "action")]
        public string Action { get; set; } = "abort";

        [DataMember(Name = "scan_id")]
        public int ScanId { get; set; }
    }
    #endregion

    #region Generic data representation

    /// <summary>
    /// Base of ScanDetails and ScanAutomaticCleanAction, which inherit its "scan_id" member;
    /// because it is a data contract itself, that member is serialized together with theirs.
    /// </summary>
    [DataContract]
    public class ScanId
    {
        [DataMember(Name = "scan_id")]
        public int Id { get; set; }
    }

    /// <summary>
    /// Data object holding the details which should be included in a scan status request.
    /// </summary>
    [DataContract]
    public class ScanDetails : ScanId
    {
        /// <summary>
        /// Status and statistics are requested by default, but Detections stays null until the
        /// caller attaches a ScanDetections.
        /// </summary>
        [DataMember(Name = "status")]
        public bool Status { get; set; } = true;

        [DataMember(Name = "statistics")]
        public bool Statistics { get; set; } = true;

        [DataMember(Name = "detections")]
        public ScanDetections Detections { get; set; }
    }

    /// <summary>
    /// Data representation of a ScanAction request.
    /// </summary>
    [DataContract]
    public class ScanAutomaticCleanAction : ScanId
    {
        /// <summary>
        /// A new instance asks to "apply" the action held in ActionOnDetection, which itself
        /// defaults to "clean", so only the scan id needs setting.
        /// </summary>
        [DataMember(Name = "action")]
        public string Action { get; set; } = "apply";

        /// <summary>
        /// Initialized inline, so a freshly created action already holds a clean-on-detection
        /// default.
        /// </summary>
        [DataMember(Name = "action_on_detection")]
        public ScanActionCleanOnDetection ActionOnDetection { get; set; } =
		    new ScanActionCleanOnDetection();
    }

    /// <summary>
    /// Data representation of the action taken by ScanAutomaticCleanAction.
    /// </summary>
    [DataContract]
    public class ScanActionCleanOnDetection
    {
        [DataMember(Name = "default")]
        public string Default { get; set; } = "clean";
    }

    /// <summary>
    /// Data representation of a ScanDetection request.
    /// </summary>
    [DataContract]
    public class ScanDetections
    {
        [DataMember(Name = "detection_status")]
        public string DetectionStatus { get; set; } = "all";

        [DataMember(Name = "detection_count")]
        public int DetectionCount { get; set; }

        [DataMember(Name = "detection_index")]
        public int DetectionIndex { get; set; }
    }

    /// <summary>
    /// Data representation of the search section of a Scan Profile.
    /// </summary>
    [DataContract]
    public class ScanProfileAttributeSearch
    {
        [DataMember(Name = "path")]
        public string[] Path { get; set; }
    }
    
    /// <summary>
    /// Data representation of a scan profile.
    /// </summary>
    [DataContract]
    public class ScanProfileAttributes
    {
        [DataMember(Name = "profile_name")]
        public string ProfileName { get; set; }

        [DataMember(Name = "profile_description")]
        public string ProfileDescription { get; set; }

        [DataMember(Name = "profile_type")]
        public ProfileType ProfileType { get; set; }

        [DataMember(Name = "profile_filename")]
        public string FileName { get; set; }

        [DataMember(Name = "profile_path")]
        public string ProfilePath { get; set; }

        [DataMember(Name = "search")]
        public ScanProfileAttributeSearch Search { get; set; }
    }

    /// <summary>
    /// A scan profile as the antivirus /scan-profiles resource lists it.
    /// </summary>
    [DataContract]
    public class ScanProfile
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "attributes")]
        public ScanProfileAttributes Attributes { get; set; }
    }

    /// <summary>
    /// Data representation of the status of a scan.
    /// </summary>
    [DataContract]
    public class ScanStatus
    {
        /// <summary>
        /// The counts arrive as integers, but ScanPercent and the last detection, repair and
        /// scanned values are strings, so a caller must parse the percentage itself.
        /// </summary>
        [DataMember(Name = "detections_cleaned_count")]
        public int DetectionsCleanedCount { get; set; }

        [DataMember(Name = "detections_count")]
        public int DetectionsCount { get; set; }

        [DataMember(Name = "detections_ignored_count")]
        public int DetectionsIgnoredCount { get; set; }

        [DataMember(Name = "detections_whitelisted_count")]
        public int DetectionsWhitelistedCount { get; set; }

        [DataMember(Name = "scanned_directories")]
        public int ScannedDirectories { get; set; }

        [DataMember(Name = "scanned_files")]
        public int ScannedFiles { get; set; }

        [DataMember(Name = "skipped_files")]
        public int SkippedFiles { get; set; }

        [DataMember(Name = "uploads_count")]
        public int UploadsCount { get; set; }

        [DataMember(Name = "skipped_network")]
        public bool SkippedNetwork { get; set; }

        [DataMember(Name = "restart_required")]
        public bool RestartRequired { get; set; }

        [DataMember(Name = "last_detection")]
        public string LastDetection { get; set; }

        [DataMember(Name = "last_repaired")]
        public string LastRepaired { get; set; }

        [DataMember(Name = "last_scanned")]
        public string LastScanned { get; set; }

        [DataMember(Name = "scan_percent")]
        public string ScanPercent { get; set; }

        [DataMember(Name = "scan_state")]
        public string ScanState { get; set; }

        /// <summary>
        /// Each entry ties a detection id and path to a malware name and a DetectionStatus.
        /// </summary>
        [DataMember(Name = "detections")]
        public AcpScanStatusDetectionItem[] Detections { get; set; }
    }

    /// <summary>
    /// Represents the status of a Detection result.
    /// </summary>
    public enum DetectionStatus
    {
        /// <summary>
        /// Explicit values tie each name to its number, so reordering the members does not change
        /// what a stored or sent number means.
        /// </summary>
        None = 0,
        Pending = 1,
        Cleaned = 2,
        Ignored = 3
    }

    /// <summary>
    /// First class object used by ScanStatus to store all types of detections.
    /// </summary>
    [DataContract]
    public class AcpScanStatusDetectionItem
    {
        [DataMember(Name = "detection_id")]
        public int DetectionId { get; set; }

        [DataMember(Name = "detection_path")]
        public string DetectionPath { get; set; }

        [DataMember(Name = "malware_name")]
        public string MalwareName { get; set; }

        /// <summary>
        /// Typed as the DetectionStatus enum rather than a raw number, so the numbers 0 to 3 map to
        /// None, Pending, Cleaned and Ignored.
        /// </summary>
        [DataMember(Name = "detection_status")]
        public DetectionStatus DetectionStatus { get; set; }
    }
    #endregion
}
