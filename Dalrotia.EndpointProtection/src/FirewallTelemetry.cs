namespace Dalrotia.EndpointProtection
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Three independent reporting switches. A member missing from incoming data deserializes as
    /// false, which turns that report off.
    /// </summary>
    [DataContract]
    public struct FirewallTelemetry
    {
        /// <summary>
        /// If enabled report firewall statistics.
        /// </summary>
        [DataMember(Name = "reportStats")]
        public bool ReportStats { get; set; }

        /// <summary>
        /// If enabled report firewall ids alerts.
        /// </summary>
        [DataMember(Name = "reportIds")]
        public bool ReportIds { get; set; }

        /// <summary>
        /// If enabled report firewall inspects.
        /// </summary>
        [DataMember(Name = "reportInspects")]
        public bool ReportInspects { get; set; }
    };
}
