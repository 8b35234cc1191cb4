/*
 * Data contracts for the OS-information call, which sends a plain DefaultInput and defines no
 * Input here. GetOsInfoOutput holds the OS name, version, architecture and service pack as
 * strings, two integer codes, and a nested Details object with locale, domain, NetBIOS and
 * machine-type fields.
 */
using System.Runtime.Serialization;
using Dalrotia.Spotlight.Integration.Interface.ProcessIsolation.Common.ClientServer;

namespace Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.GetOSInfo
{
    [DataContract]
    public sealed class Details
    {
        [DataMember(Name = "compatibility_mode_detected")]
        public bool CompatibilityModeDetected { get; set; }

        [DataMember(Name = "computer_type")]
        public string ComputerType { get; set; }

        [DataMember(Name = "os_language")]
        public string OsLanguage { get; set; }

        [DataMember(Name = "domain")]
        public string Domain { get; set; }

        [DataMember(Name = "netbios_name")]
        public string NetbiosName { get; set; }
    }

    [DataContract]
    public sealed class GetOsInfoOutput : OutputBase
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "version")]
        public string Version { get; set; }

        [DataMember(Name = "architecture")]
        public string Architecture { get; set; }

        [DataMember(Name = "service_pack")]
        public string ServicePack { get; set; }

        /// <summary>
        /// Stays 0 when the response lacks this key, so a 0 here cannot be told apart from a
        /// missing value; OsId behaves the same way.
        /// </summary>
        [DataMember(Name = "os_type")]
        public int OsType { get; set; }

        [DataMember(Name = "os_id")]
        public int OsId { get; set; }

        /// <summary>
        /// Null when the response has no details key, so callers must check it before reading
        /// nested fields.
        /// </summary>
        [DataMember(Name = "details")]
        public Details Details { get; set; }
    }
}
