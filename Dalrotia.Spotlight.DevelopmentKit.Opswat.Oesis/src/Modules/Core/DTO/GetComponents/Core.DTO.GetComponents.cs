/*
 * Data contracts for the get-components call: Input carries the method id from DefaultInput plus a
 * signature number, and GetComponentsOutput receives an array of Component entries and an array of
 * Service entries. Each property is bound to the wire key given in its DataMember attribute.
 */
using System.Runtime.Serialization;
using Dalrotia.Spotlight.Integration.Interface.ProcessIsolation.Common.ClientServer;

namespace Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.GetComponents
{
    [DataContract]
    public sealed class Component
    {
        [DataMember(Name = "path")]
        public string Path { get; set; }

        [DataMember(Name = "version")]
        public string Version { get; set; }

        [DataMember(Name = "description")]
        public string Description { get; set; }
    }

    [DataContract]
    public sealed class GetComponentsOutput : OutputBase
    {
        [DataMember(Name = "components")]
        public Component[] Components { get; set; }

        [DataMember(Name = "services")]
        public Service[] Services { get; set; }
    }

    [DataContract]
    public sealed class Input : DefaultInput
    {
        /// <summary>
        /// IsRequired makes deserialization fail when the signature key is absent, instead of
        /// leaving the value at 0.
        /// </summary>
        [DataMember(Name = "signature", IsRequired = true)]
        public int Signature { get; set; }
    }
}
