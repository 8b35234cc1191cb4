/*
 * Defines the data contracts for quarantine requests and their results. Delete, restore and rescan
 * requests nest as Payload, then Select, then Attributes under the keys "data" and "attributes",
 * and each carries a list of strings under "quarantine_item_include" that picks the items to act
 * on. Result types carry per-operation counters, and QuarantineItem pairs an id with the stored
 * details of one quarantined file. Only DataMember members are serialized, and each Name sets the
 * wire key independently of the property name.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.AcpResources
{
    /// <summary>
    /// Store the results of a quarantine delete request.
    /// </summary>
    [DataContract]
    public class QuarantineDeleteResultArgs
    {
        /// <summary>
        /// Deleted and FailedToDelete are reported side by side, so a caller can tell a partial
        /// delete from a full one.
        /// </summary>
        [DataMember(Name = "deleted")]
        public int Deleted { get; set; }
        [DataMember(Name = "failed_to_delete")]
        public int FailedToDelete { get; set; }
    }

    [DataContract]
    public class QuarantineDeleteAttributes
    {
        /// <summary>
        /// Selects which quarantine items the delete acts on.
        /// </summary>
        [DataMember(Name = "quarantine_item_include")]
        public List<string> Include { get; set; }
    }

    /// <summary>
    /// Data representation of a Quarantine Item.
    /// </summary>
    [DataContract]
    public class QuarantineAttributes
    {
        [DataMember(Name = "infection_name")]
        public string InfectionName { get; set; }

        [DataMember(Name = "source_filepath")]
        public string SourceFilePath { get; set; }

        [DataMember(Name = "quarantine_filepath")]
        public string QuarantineFilePath { get; set; }

        /// <summary>
        /// Kept as the raw string from the wire; unlike the scheduler's time properties, nothing
        /// here parses it into a DateTime.
        /// </summary>
        [DataMember(Name = "date")]
        public string Date { get; set; }

        [DataMember(Name = "type")]
        public string Type { get; set; }

        /// <summary>
        /// Clean and Restored are plain flags and stay false when the data omits them.
        /// </summary>
        [DataMember(Name = "clean")]
        public bool Clean { get; set; }

        [DataMember(Name = "restored")]
        public bool Restored { get; set; }
    }

    [DataContract]
    public class RescanResultAttributes
    {
        /// <summary>
        /// The before and after pairs let a caller compare results: DetectedBefore 3 with
        /// DetectedAfter 1 means two fewer detections after the rescan.
        /// </summary>
        [DataMember(Name = "number_of_rescanned_objects")]
        public int NumberOfRescannedObjects { get; set; }
        [DataMember(Name = "clean_before")]
        public int CleanBefore { get; set; }
        [DataMember(Name = "clean_after")]
        public int CleanAfter { get; set; }
        [DataMember(Name = "suspicious_before")]
        public int SuspiciousBefore { get; set; }
        [DataMember(Name = "suspicious_after")]
        public int SuspiciousAfter { get; set; }
        [DataMember(Name = "detected_before")]
        public int DetectedBefore { get; set; }
        [DataMember(Name = "detected_after")]
        public int DetectedAfter { get; set; }
        [DataMember(Name = "clean_files_after_rescan")]
        public List<string> CleanFilesAfterRescan { get; set; }
    }
    
    /// <summary>
    /// Root of a rescan request, wrapping a QuarantineRescanSelect that, unlike the restore and
    /// delete selects, has no id member and holds only the attributes.
    /// </summary>
    [DataContract]
    public class QuarantineRescanPayload
    {
        [DataMember(Name = "data")]
        public QuarantineRescanSelect Data { get; set; }
    }

    /// <summary>
    /// The resource of a rescan request: which quarantine items to rescan.
    /// </summary>
    [DataContract]
    public class QuarantineRescanSelect
    {
        [DataMember(Name = "attributes")]
        public RescanAttributes Attributes { get; set; }
    }

    [DataContract]
    public class RescanAttributes
    {
        [DataMember(Name = "quarantine_item_include")]
        public List<string> Include { get; set; }
    }

    [DataContract]
    public class QuarantineRestoreResultAttributes
    {
        /// <summary>
        /// Restored items split between those returned to their source path and those placed at
        /// DefaultLocationPath, while restore failures and whitelist failures are counted
        /// separately.
        /// </summary>
        [DataMember(Name = "restored_to_source")]
        public int RestoredToSource { get; set; }
        [DataMember(Name = "restored_to_default")]
        public int RestoredToDefault { get; set; }
        [DataMember(Name = "failed_to_restore")]
        public int FailedToRestore { get; set; }
        [DataMember(Name = "failed_to_whitelist")]
        public int FailedToWhitelist { get; set; }
        [DataMember(Name = "default_location_path")]
        public string DefaultLocationPath { get; set; }
    }

    [DataContract]
    public class QuarantineRestoreAttributes
    {
        /// <summary>
        /// Sent under "add_to_exclusionlist" and false unless set, so by default a restore asks for
        /// no exclusion-list entry.
        /// </summary>
        [DataMember(Name = "add_to_exclusionlist")]
        public bool AddToExclusionList { get; set; }
        [DataMember(Name = "quarantine_item_include")]
        public List<string> Include { get; set; }
    }

    /// <summary>
    /// A quarantine item as the antivirus /quarantine resource lists it.
    /// </summary>
    [DataContract]
    public class QuarantineItem
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "attributes")]
        public QuarantineAttributes Attributes { get; set; }
    }

    [DataContract]
    public class QuarnatineRestorePayload
    {
        [DataMember(Name = "data")]
        public QuarantineRestoreSelect Data { get; set; }
    }

    [DataContract]
    public class QuarantineRestoreSelect
    {
        /// <summary>
        /// Besides the item list in its attributes, the restore select carries its own id.
        /// </summary>
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "attributes")]
        public QuarantineRestoreAttributes Attributes { get; set; }
    }

    [DataContract]
    public class QuarantineRestoreResult
    {
        [DataMember(Name = "attributes")]
        public QuarantineRestoreResultAttributes Attributes { get; set; }
    }

    [DataContract]
    public class QuarantineDeletePayload
    {
        [DataMember(Name = "data")]
        public QuarantineDeleteSelect Data { get; set; }
    }

    [DataContract]
    public class QuarantineDeleteSelect
    {
        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "attributes")]
        public QuarantineDeleteAttributes Attributes { get; set; }
    }

    [DataContract]
    public class QuarantineDeleteResult
    {
        /// <summary>
        /// Serialized under "attributes" even though the property is named Arguments, which keeps
        /// the same wire shape as the other result types.
        /// </summary>
        [DataMember(Name = "attributes")]
        public QuarantineDeleteResultArgs Arguments { get; set; }
    }
}
