/*
 * Describes one VPN server entry deserialized from JSON, with its id, display name, host, port,
 * protocol and license type.
 */
using System;
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments
{
    [Serializable]
    public class RemoteConnectionSettings
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "host")]
        public string Host { get; set; }

        [JsonProperty(PropertyName = "port")]
        public int Port { get; set; }

        [JsonProperty(PropertyName = "protocol")]
        public string Protocol { get; set; }

        /// <summary>
        /// The JSON latency key maps to this string, not to the integer Latency below.
        /// </summary>
        [JsonProperty(PropertyName = "latency")]
        public string LatencyDisplay { get; set; }

        [JsonProperty(PropertyName = "license_type")]
        public string LicenseType { get; set; }

        /// <summary>
        /// Unlike LatencyDisplay, this integer carries no JsonProperty name, so it holds a numeric
        /// latency separate from the latency string.
        /// </summary>
        public int Latency { get; set; }
    }
}
