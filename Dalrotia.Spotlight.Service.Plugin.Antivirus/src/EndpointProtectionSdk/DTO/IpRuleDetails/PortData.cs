/*
 * Holds one port entry of an IP rule incident, deserialized by Newtonsoft.Json through the keys in
 * the JsonProperty attributes. Protocol and TCP flags arrive both as numbers and as strings.
 */
using System;
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.DTO.IpRuleDetails
{
    public class PortData
    {
        [JsonProperty("time")] public DateTime Time { get; set; }

        [JsonProperty("localAdapter")] public string LocalAdapter { get; set; }

        [JsonProperty("localMac")] public string LocalMac { get; set; }

        [JsonProperty("localInterface")] public int LocalInterface { get; set; }

        [JsonProperty("localAddr")] public string LocalAddr { get; set; }

        [JsonProperty("localPort")] public int LocalPort { get; set; }

        [JsonProperty("localPortName")] public string LocalPortName { get; set; }

        [JsonProperty("remotePort")] public int RemotePort { get; set; }

        [JsonProperty("proto")] public int Proto { get; set; }

        [JsonProperty("protoString")] public string ProtoString { get; set; }

        [JsonProperty("weight")] public int Weight { get; set; }

        /// <summary>
        /// Nullable, so a missing or null tcpBits key gives null rather than 0.
        /// </summary>
        [JsonProperty("tcpBits")] public int? TcpBits { get; set; }

        [JsonProperty("tcpBitsString")] public string TcpBitsString { get; set; }
    }
}
