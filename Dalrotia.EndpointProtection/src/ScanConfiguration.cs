using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// Settings of an on-demand scan; the archive limits apply when archive scanning is enabled.
    /// </summary>
    [DataContract]
    public struct ScanConfiguration
    {
        [DataMember(Name = "isArchiveScanEnabled")]
        public bool IsArchiveScanEnabled { get; set; }

        [DataMember(Name = "archiveMaxSize")]
        public ulong ArchiveMaxSize { get; set; }

        [DataMember(Name = "archiveTotalMaxSize")]
        public ulong ArchiveTotalMaxSize { get; set; }

        [DataMember(Name = "archiveMaxRecursion")]
        public ulong ArchiveMaxRecursion { get; set; }

        [DataMember(Name = "archiveMaxRatio")]
        public ulong ArchiveMaxRatio { get; set; }

        [DataMember(Name = "archiveMaxCount")]
        public ulong ArchiveMaxCount { get; set; }

        [DataMember(Name = "fileScanType")]
        public FileScanType FileScanType { get; set; }

        [DataMember(Name = "heuristicsLevel")]
        public HeuristicsLevel HeuristicsLevel { get; set; }

        [DataMember(Name = "archiveScanMode")]
        public ArchiveScanMode ArchiveScanMode { get; set; }

        [DataMember(Name = "excludedArchiveTypes")]
        public List<ArchiveTypes> ExcludedArchiveTypes { get; set; }

        [DataMember(Name = "isProtectionCloudScanEnabled")]
        public bool IsProtectionCloudScanEnabled { get; set; }

        [DataMember(Name = "isEngineRepairEnabled")]
        public bool IsEngineRepairEnabled { get; set; }

        [DataMember(Name = "deleteInfectedFile")]
        public bool DeleteInfectedFile { get; set; }

        [DataMember(Name = "quarantineInfectedFileBeforeDeletion")]
        public bool QuarantineInfectedFileBeforeDeletion { get; set; }

        [DataMember(Name = "performSystemCleanupBeforeRemediation")]
        public bool PerformSystemCleanupBeforeRemediation { get; set; }

        [DataMember(Name = "isUrlCloudScanEnabled")]
        public bool IsUrlCloudScanEnabled { get; set; }
    }
}
