using System.Runtime.Serialization;

namespace Dalrotia.EndpointProtection
{
    /// <summary>
    /// Counters of real-time protection scans.
    /// </summary>
    [DataContract]
    public struct RtpScanCounters
    {
    }
}
