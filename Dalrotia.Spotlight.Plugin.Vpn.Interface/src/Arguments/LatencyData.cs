/*
 * Describes one latency measurement read from JSON: an id string, an integer latency, an error
 * text, and an IPStatus value from the .NET ping API, all under lowercase keys.
 */
using System;
using System.Net.NetworkInformation;
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments
{
    [Serializable]
    public class LatencyData
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "latency")]
        public int Latency { get; set; }

        [JsonProperty(PropertyName = "error")]
        public string Error { get; set; }

        [JsonProperty(PropertyName = "ipstatus")]
        public IPStatus IpStatus { get; set; }
    }
}
