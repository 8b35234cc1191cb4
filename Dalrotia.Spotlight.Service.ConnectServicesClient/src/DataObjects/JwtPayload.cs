/*
 * Maps a serialized payload's short member names onto readable properties through DataMember
 * attributes, for example uid to UserId and aguid to AccountGuid. The class holds data only and
 * has no logic of its own.
 */
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.DataObjects
{
    [DataContract]
    internal class JwtPayload
    {
        [DataMember(Name = "uid")]
        public string UserId { get; set; }

        [DataMember(Name = "cid")]
        public string ClientId { get; set; }

        [DataMember(Name = "did")]
        public string DeviceId { get; set; }

        [DataMember(Name = "pid")]
        public string PartnerId { get; set; }

        [DataMember(Name = "cat")]
        public double Cat { get; set; }

        [DataMember(Name = "anon")]
        public bool Anonymous { get; set; }

        [DataMember(Name = "scope")]
        public string Scope { get; set; }

        [DataMember(Name = "aguid")]
        public string AccountGuid { get; set; }
    }
}
