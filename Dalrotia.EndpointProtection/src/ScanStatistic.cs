using System.Runtime.Serialization;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// Totals of a finished scan session.
    /// </summary>
    [DataContract]
    public struct ScanStatistic
    {
        [DataMember(Name = "totalAmountOfFilesToBeScanned")]
        public ulong TotalAmountOfFilesToBeScanned { get; set; }

        [DataMember(Name = "scannedFilesCount")]
        public ulong ScannedFilesCount { get; set; }

        [DataMember(Name = "cleanFilesCount")]
        public ulong CleanFilesCount { get; set; }

        [DataMember(Name = "detectedFilesCount")]
        public ulong DetectedFilesCount { get; set; }

        [DataMember(Name = "excludedFilesCount")]
        public ulong ExcludedFilesCount { get; set; }

        [DataMember(Name = "scanErrorFilesCount")]
        public ulong ScanErrorFilesCount { get; set; }

        [DataMember(Name = "repairedEngineFilesCount")]
        public ulong RepairedEngineFilesCount { get; set; }

        [DataMember(Name = "remediationSuccessCount")]
        public ulong RemediationSuccessCount { get; set; }

        [DataMember(Name = "remediationFailedCount")]
        public ulong RemediationFailedCount { get; set; }

        [DataMember(Name = "isRebootNeeded")]
        public bool IsRebootNeeded { get; set; }

        [DataMember(Name = "isRestartOfRemediationAfterRebootNeeded")]
        public bool IsRestartOfRemediationAfterRebootNeeded { get; set; }

        [DataMember(Name = "isRescueMediumNeeded")]
        public bool IsRescueMediumNeeded { get; set; }

        [DataMember(Name = "endScanStatus")]
        public ScanStatus EndScanStatus { get; set; }
    }
}
