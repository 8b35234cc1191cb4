/*
 * Defines the data contract fields shared by every update bridge request: product id, product
 * version, language, license number and OS version, each serialized under a camel-case name. All
 * five members are marked IsRequired.
 */
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Common.Updater.UpdateBridge
{
    [DataContract]
    public abstract class CommandParams
    {
        [DataMember(Name = "productId", IsRequired = true)]
        public int ProductId { get; set; }

        [DataMember(Name = "productVersion", IsRequired = true)]
        public string ProductVersion { get; set; }

        [DataMember(Name = "productLanguage", IsRequired = true)]
        public string ProductLanguage { get; set; }

        [DataMember(Name = "licenseNumber", IsRequired = true)]
        public string LicenseNumber { get; set; }

        [DataMember(Name = "osVersion", IsRequired = true)]
        public string OsVersion { get; set; }
    }
}
