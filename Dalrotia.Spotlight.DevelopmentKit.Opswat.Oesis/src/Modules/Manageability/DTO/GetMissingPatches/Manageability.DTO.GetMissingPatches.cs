/*
 * Data contracts for the missing-patches call: Input sends the required signature, and
 * GetMissingPatchesOutput returns MissingPatch records. Besides the string fields the
 * installed-patch record also has, each entry carries optional and reboot flags, an integer size
 * and revision, a date kept as a string, an id, a category id and description, and a nested
 * PatchCategory object.
 */
using System.Runtime.Serialization;
using Dalrotia.Spotlight.Integration.Interface.ProcessIsolation.Common.ClientServer;

namespace Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Manageability.DTO.GetMissingPatches
{
    [DataContract]
    public sealed class GetMissingPatchesOutput : OutputBase
    {
        [DataMember(Name = "patches")]
        public MissingPatch[] Patches { get; set; }
    }

    [DataContract]
    public sealed class Input : DefaultInput
    {
        [DataMember(Name = "signature", IsRequired = true)]
        public int Signature { get; set; }
    }

    [DataContract]
    public sealed class MissingPatch
    {
        [DataMember(Name = "title")]
        public string Title { get; set; }

        [DataMember(Name = "description")]
        public string Description { get; set; }

        [DataMember(Name = "product")]
        public string Product { get; set; }

        /// <summary>
        /// Reads as false when the key is missing, as does RebootRequired.
        /// </summary>
        [DataMember(Name = "optional")]
        public bool Optional { get; set; }

        [DataMember(Name = "vendor")]
        public string Vendor { get; set; }

        [DataMember(Name = "severity")]
        public string Severity { get; set; }

        [DataMember(Name = "category_id")]
        public string CategoryId { get; set; }

        [DataMember(Name = "category_description")]
        public string CategoryDescription { get; set; }

        [DataMember(Name = "category")]
        public PatchCategory Category { get; set; }

        [DataMember(Name = "id")]
        public string Id { get; set; }

        [DataMember(Name = "security_update_id")]
        public string SecurityUpdateId { get; set; }

        [DataMember(Name = "kb_id")]
        public string KbId { get; set; }

        /// <summary>
        /// Kept as the raw string from the response; no date parsing happens in this contract.
        /// </summary>
        [DataMember(Name = "date")]
        public string Date { get; set; }

        /// <summary>
        /// Absent size or revision keys read as 0, so a 0 does not prove an empty patch or a first
        /// revision.
        /// </summary>
        [DataMember(Name = "size")]
        public int Size { get; set; }

        [DataMember(Name = "reboot_required")]
        public bool RebootRequired { get; set; }

        [DataMember(Name = "revision")]
        public int Revision { get; set; }
    }
}
