/*
 * Data contracts for the installed-patches call: Input sends the required signature, and
 * GetInstalledPatchesOutput returns an array of Patch records whose members are all strings:
 * title, description, product, vendor, severity, category and two update identifiers. The
 * agent-state descriptor also uses this Input class for its requests.
 */
using System.Runtime.Serialization;
using Dalrotia.Spotlight.Integration.Interface.ProcessIsolation.Common.ClientServer;

namespace Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Manageability.DTO.GetInstalledPatches
{
    [DataContract]
    public sealed class GetInstalledPatchesOutput : OutputBase
    {
        /// <summary>
        /// Null rather than empty when the response has no patches key.
        /// </summary>
        [DataMember(Name = "patches")]
        public Patch[] Patches { get; set; }
    }

    [DataContract]
    public sealed class Input : DefaultInput
    {
        [DataMember(Name = "signature", IsRequired = true)]
        public int Signature { get; set; }
    }

    [DataContract]
    public sealed class Patch
    {
        [DataMember(Name = "title")]
        public string Title { get; set; }

        [DataMember(Name = "description")]
        public string Description { get; set; }

        [DataMember(Name = "product")]
        public string Product { get; set; }

        [DataMember(Name = "vendor")]
        public string Vendor { get; set; }

        [DataMember(Name = "severity")]
        public string Severity { get; set; }

        [DataMember(Name = "category")]
        public string Category { get; set; }

        [DataMember(Name = "security_update_id")]
        public string SecurityUpdateid { get; set; }

        [DataMember(Name = "kb_id")]
        public string KbId { get; set; }
    }
}
