/*
 * Holds used traffic and the traffic limit as unsigned 64-bit counts, read from the JSON keys used
 * and limit.
 */
using System;
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments
{
    [Serializable]
    public class TrafficData
    {
        [JsonProperty(PropertyName = "used")]
        public ulong UsedTraffic { get; set; }

        [JsonProperty(PropertyName = "limit")]
        public ulong TrafficLimit { get; set; }
    }
}
