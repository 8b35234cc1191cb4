/*
 * Data contracts for the agent-state call: Input adds the required signature, and
 * GetAgentStateOutput returns an enabled flag and a free-form status string.
 */
using System.Runtime.Serialization;
using Dalrotia.Spotlight.Integration.Interface.ProcessIsolation.Common.ClientServer;

namespace Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Manageability.DTO.GetAgentState
{
    [DataContract]
    public sealed class GetAgentStateOutput : OutputBase
    {
        /// <summary>
        /// Reads as false when the key is missing.
        /// </summary>
        [DataMember(Name = "enabled")]
        public bool Enabled { get; set; }

        [DataMember(Name = "status")]
        public string Status { get; set; }
    }

    [DataContract]
    public sealed class Input : DefaultInput
    {
        [DataMember(Name = "signature", IsRequired = true)]
        public int Signature { get; set; }
    }
}
