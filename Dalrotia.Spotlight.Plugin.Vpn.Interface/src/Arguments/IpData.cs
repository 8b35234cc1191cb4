/*
 * Holds an IP address and its country, read from the JSON keys ip and geoloc_country.
 */
using System;
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments
{
    [Serializable]
    public class IpData
    {
        [JsonProperty(PropertyName = "ip")]
        public string Ip { get; set; }

        [JsonProperty(PropertyName = "geoloc_country")]
        public string Country { get; set; }
    }
}
