/*
 * One intrusion-detection incident; every member is a string except Type, so times and addresses
 * are not parsed or validated here.
 */
namespace Dalrotia.EndpointProtection
{
    using System;
    using System.Runtime.Serialization;

    [DataContract]
    public struct IdsAlert
    {
        [DataMember(Name = "time")]
        public string Time { get; set; }
        [DataMember(Name = "type")]
        public IdsIncidentType Type { get; set; }
        /// <summary>
        /// The property is LocalAddress but the serialized key stays "localAddr", so renaming the
        /// property does not change the wire name.
        /// </summary>
        [DataMember(Name = "localAddr")]
        public string LocalAddress { get; set; }
        [DataMember(Name = "localMac")]
        public string LocalMac { get; set; }
        [DataMember(Name = "remoteAddr")]
        public string RemoteAddr { get; set; }
        [DataMember(Name = "remoteDomain")]
        public string RemoteDomain { get; set; }
        [DataMember(Name = "ruleId")]
        public string RuleId { get; set; }
        [DataMember(Name = "details")]
        public string Details { get; set; }
    };
}
