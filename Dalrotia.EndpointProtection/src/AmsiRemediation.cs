using System.Runtime.Serialization;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// Both switches are false when missing from incoming data, so remediation stays off unless it
    /// is sent explicitly.
    /// </summary>
    [DataContract]
    public struct AmsiRemediation
    {
        /// <summary>
        /// Enable remediation for detectable threats.
        /// Threats are detected only if the proper
        /// detection properties are set.
        /// </summary>
        [DataMember(Name = "enabled")]
        public bool Enabled { get; set; }

        /// <summary>
        /// Apply full remediation to the infected file,
        /// including the removal of collateral damage.
        /// This property applies if the file name
        /// indicates an executable.
        /// </summary>
        [DataMember(Name = "extensive")]
        public bool Extensive { get; set; }
    }
}
