/*
 * Carries the archive scanning settings that IRealTimeProtectionConfigurator exposes through its
 * ArchiveSettings property, and each member serializes under the camel-case name in its DataMember
 * attribute.
 */
using Newtonsoft.Json.Serialization;
using System.Runtime.Serialization;

namespace Dalrotia.EndpointProtection
{
    [DataContract]
    public class ArchivesSettings
    {
        [DataMember(Name = "scanMode")]
        public ArchiveScanMode ScanMode { get; set; }

        [DataMember(Name = "maxArchiveLimit")]
        public int MaxArchiveLimit { get; set; }

        [DataMember(Name = "maxRecursionLimit")]
        public int MaxRecursionLimit { get; set; }

        [DataMember(Name = "protectEmail")]
        public bool ProtectEmail { get; set; }

        [DataMember(Name = "maxScanSize")]
        public int MaxScanSize { get; set; }

        [DataMember(Name = "recurseOnClean")]
        public bool RecurseOnClean { get; set; }

        /// <summary>
        /// Read together with ScanMode, since ArchiveScanMode.UseExcludedArchiveTypes refers to
        /// this list.
        /// </summary>
        [DataMember(Name = "excludedArchiveTypes")]
        public ArchiveTypes[] ExcludedArchiveTypes { get; set; }
    }
}
