using System;
using System.Runtime.Serialization;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// An entry in quarantine as the service lists it.
    /// </summary>
    [DataContract]
    public struct QuarantineItem
    {
        [DataMember(Name = "originalPath")]
        public string OriginalPath { get; set; }

        [DataMember(Name = "quaItemName")]
        public string QuaItemName { get; set; }

        [DataMember(Name = "malware")]
        public string Malware { get; set; }

        [DataMember(Name = "groupId")]
        public string GroupId { get; set; }

        [DataMember(Name = "os")]
        public string Os { get; set; }

        [DataMember(Name = "engineVersion")]
        public string EngineVersion { get; set; }

        [DataMember(Name = "vdfVersion")]
        public string VdfVersion { get; set; }

        [DataMember(Name = "utcTime")]
        public DateTime UtcTime { get; set; }

        [DataMember(Name = "type")]
        public QuaType Type { get; set; }

        [DataMember(Name = "sha256")]
        public string Sha256 { get; set; }
    }
}
