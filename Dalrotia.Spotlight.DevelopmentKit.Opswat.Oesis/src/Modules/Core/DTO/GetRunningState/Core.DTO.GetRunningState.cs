/*
 * Data contracts for the running-state call: Input adds the required signature to the base input,
 * and GetRunningStateOutput returns one flag.
 */
using System.Runtime.Serialization;
using Dalrotia.Spotlight.Integration.Interface.ProcessIsolation.Common.ClientServer;

namespace Dalrotia.Spotlight.DevelopmentKit.Opswat.Oesis.Modules.Core.DTO.GetRunningState
{
    [DataContract]
    public sealed class GetRunningStateOutput : OutputBase
    {
        /// <summary>
        /// Reads as false when the key is missing, just like a reported not-running state.
        /// </summary>
        [DataMember(Name = "running")]
        public bool Running { get; set; }
    }

    [DataContract]
    public sealed class Input : DefaultInput
    {
        [DataMember(Name = "signature", IsRequired = true)]
        public int Signature { get; set; }
    }
}
