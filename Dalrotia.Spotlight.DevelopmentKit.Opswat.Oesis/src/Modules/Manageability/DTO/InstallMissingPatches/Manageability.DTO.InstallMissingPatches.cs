/*
 * Data contracts for installing patches: Input sends the required signature and a required array
 * of Patch selectors, each naming a title and product and optionally a vendor.
 * InstallMissingPatchesOutput adds no members to OutputBase.
 */
using System.Runtime.Serialization;
using Dalrotia.Spotlight.Integration.Interface.ProcessIsolation.Common.ClientServer;

namespace Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Manageability.DTO.InstallMissingPatches
{
    [DataContract]
    public sealed class Input : DefaultInput
    {
        [DataMember(Name = "signature", IsRequired = true)]
        public int Signature { get; set; }

        [DataMember(Name = "patches", IsRequired = true)]
        public Patch[] Patches { set; get; }
    }

    [DataContract]
    public sealed class InstallMissingPatchesOutput : OutputBase
    {
    }

    [DataContract]
    public sealed class Patch
    {
        [DataMember(Name = "title", IsRequired = true)]
        public string Title { get; set; }

        [DataMember(Name = "product", IsRequired = true)]
        public string Product { get; set; }

        /// <summary>
        /// Left out of the serialized request when null, because EmitDefaultValue is false.
        /// </summary>
        [DataMember(Name = "vendor", EmitDefaultValue = false)]
        public string Vendor { get; set; }
    }
}
