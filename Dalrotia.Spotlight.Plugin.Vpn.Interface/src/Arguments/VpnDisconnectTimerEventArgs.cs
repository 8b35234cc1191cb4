/*
 * Wraps a Countdown for the DisconnectTimerChanged event. Countdown holds the remaining seconds as
 * a double, serialized under a JSON key identical to its property name.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments
{
    [Serializable]
    public class VpnDisconnectTimerEventArgs : DefaultArgs
    {
        public Countdown DisconnectTimer { get; set; }
    }

    [Serializable]
    public class Countdown
    {
        [JsonProperty(PropertyName = "RemainingSeconds")]
        public double RemainingSeconds { get; set; }
    }
}
