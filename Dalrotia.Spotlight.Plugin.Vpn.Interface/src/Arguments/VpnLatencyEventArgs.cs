/*
 * Event payload for LatencyChanged, wrapping a single LatencyData measurement with its status.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments
{
    [Serializable]
    public sealed class VpnLatencyEventArgs : DefaultArgs
    {
        public LatencyData LatencyData { get; set; }
    }
}
