using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.AcpResources
{
    /// <summary>
    /// A single entry for a corresponding section in a configuration file.
    /// </summary>
    [DataContract]
    public class ConfigurationFileEntry {
        /// <summary>
        /// The member names are the wire keys, so renaming a property leaves the wire format
        /// unchanged, while changing Name breaks clients.
        /// </summary>
        [DataMember(Name = "section")]
        public string Section { get; set; }

        [DataMember(Name = "key")]
        public string Key { get; set; }

        [DataMember(Name = "value")]
        public string Value { get; set; }
    }
}
