/*
 * Sealed telemetry arguments describing a VPN connection: connection id, host, port, protocol name
 * and latency as an int.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public sealed class TelemetryVpnConnectionArgs : DefaultArgs
    {
        public string Id { get; set; }
        
        public string Host { get; set; }
        
        public int Port { get; set; }
        
        public string Protocol { get; set; }
        
        public int Latency { get; set; }
    }
}
