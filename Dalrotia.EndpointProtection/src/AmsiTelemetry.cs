using System.Runtime.Serialization;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// Two independent opt-ins. A member missing from incoming data reads as false, so that report
    /// stays off.
    /// </summary>
    [DataContract]
    public struct AmsiTelemetry
    {
        /// <summary>
        /// Send periodic AMSI statistics
        /// </summary>
        [DataMember(Name = "reportStatistics")]
        public bool ReportStatistics { get; set; }

        /// <summary>
        /// Send content samples for AMSI API calls
        /// </summary>
        [DataMember(Name = "reportSamples")]
        public bool ReportSamples { get; set; }
    }
}
