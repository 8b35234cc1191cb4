/*
 * Event payload for TrafficChanged, wrapping one TrafficData with used and limit counts.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;

namespace Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments
{
    [Serializable]
    public sealed class VpnTrafficEventArgs : DefaultArgs
    {
        public TrafficData TrafficData { get; set; }
    }
}
