using System.Runtime.Serialization;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// Rights of the anti-malware, system and user principals on a protected path or key.
    /// </summary>
    [DataContract]
    public struct AccessControlList
    {
        [DataMember(Name = "antiMalware")]
        public AccessControlListRights AntiMalware { get; set; }

        [DataMember(Name = "system")]
        public AccessControlListRights System { get; set; }

        [DataMember(Name = "user")]
        public AccessControlListRights User { get; set; }
    }
}
