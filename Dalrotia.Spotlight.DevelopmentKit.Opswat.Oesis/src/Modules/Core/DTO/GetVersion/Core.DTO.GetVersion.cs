/*
 * Data contracts for the version call: Input sends the required signature, and GetVersionOutput
 * returns a version string plus a nested Architecture with a name and integer bitness and a nested
 * Language with a code and name. Each property is bound to the key in its DataMember attribute, so
 * renaming a C# property leaves the wire format unchanged.
 */
using System.Runtime.Serialization;
using Dalrotia.Spotlight.Integration.Interface.ProcessIsolation.Common.ClientServer;

namespace Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.GetVersion
{
    [DataContract]
    public sealed class Architecture
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }
        /// <summary>
        /// Stays 0 when the key is absent.
        /// </summary>
        [DataMember(Name = "bitness")]
        public int Bitness { get; set; }
    }

    [DataContract]
    public sealed class GetVersionOutput : OutputBase
    {
        [DataMember(Name = "version")]
        public string Version { get; set; }
        [DataMember(Name = "architecture")]
        public Architecture Architecture { get; set; }
        [DataMember(Name = "language")]
        public Language Language { get; set; }
    }

    [DataContract]
    public sealed class Input : DefaultInput
    {
        [DataMember(Name = "signature", IsRequired = true)]
        public int Signature { get; set; }
    }

    [DataContract]
    public sealed class Language
    {
        [DataMember(Name = "code")]
        public string Code { get; set; }
        [DataMember(Name = "name")]
        public string Name { get; set; }
    }
}
