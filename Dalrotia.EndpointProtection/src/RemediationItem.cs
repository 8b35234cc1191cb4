using System.Runtime.Serialization;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// Outcome of remediating one file; QuarantineGroupId links it to its quarantine entry.
    /// </summary>
    [DataContract]
    public struct RemediationItem
    {
        [DataMember(Name = "filePath")]
        public string FilePath { get; set; }

        [DataMember(Name = "malwareName")]
        public string MalwareName { get; set; }

        [DataMember(Name = "quarantineGroupId")]
        public string QuarantineGroupId { get; set; }

        [DataMember(Name = "isGeneric")]
        public bool IsGeneric { get; set; }

        [DataMember(Name = "success")]
        public bool Success { get; set; }

        [DataMember(Name = "rescueMediumNeeded")]
        public bool RescueMediumNeeded { get; set; }

        [DataMember(Name = "rebootNeeded")]
        public bool RebootNeeded { get; set; }

        [DataMember(Name = "isRestartOfRemediationAfterRebootNeeded")]
        public bool IsRestartOfRemediationAfterRebootNeeded { get; set; }

        [DataMember(Name = "configWasChanged")]
        public bool ConfigWasChanged { get; set; }
    }
}
