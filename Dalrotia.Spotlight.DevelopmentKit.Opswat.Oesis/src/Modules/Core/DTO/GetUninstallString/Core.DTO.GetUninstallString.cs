/*
 * Data contracts for the uninstall-string call: Input sends the required signature and
 * GetUninstallStringOutput returns one string.
 */
using System.Runtime.Serialization;
using Dalrotia.Spotlight.Integration.Interface.ProcessIsolation.Common.ClientServer;

namespace Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.GetUninstallString
{
    [DataContract]
    public sealed class GetUninstallStringOutput : OutputBase
    {
        /// <summary>
        /// The wire key is uninstall rather than the property name; the value is null when the key
        /// is absent.
        /// </summary>
        [DataMember(Name = "uninstall")]
        public string UninstallString { get; set; }
    }

    [DataContract]
    public sealed class Input : DefaultInput
    {
        [DataMember(Name = "signature", IsRequired = true)]
        public int Signature { get; set; }
    }
}
