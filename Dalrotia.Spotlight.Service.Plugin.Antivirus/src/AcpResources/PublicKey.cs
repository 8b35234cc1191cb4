/*
 * Carries a single string serialized under the member name "key", holding a public key.
 */
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.AcpResources
{
    [DataContract]
    public class PublicKey
    {
        [DataMember(Name = "key")]
        public string Key { get; set; }
    }
}
