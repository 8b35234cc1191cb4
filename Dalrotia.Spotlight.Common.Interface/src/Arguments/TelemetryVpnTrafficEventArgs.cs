/*
 * Sealed telemetry arguments with VPN traffic used and the traffic limit, both unsigned 64-bit
 * values.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public sealed class TelemetryVpnTrafficEventArgs : DefaultArgs
    {
        public ulong UsedTraffic { get; set; }
        
        public ulong TrafficLimit { get; set; }
    }
}
