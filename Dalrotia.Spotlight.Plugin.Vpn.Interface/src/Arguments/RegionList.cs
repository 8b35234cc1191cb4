/*
 * Deserializes the region list from JSON, with the default region identifier under default and one
 * RemoteConnectionSettings entry per item in regions.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments
{
    [Serializable]
    public class RegionList
    {
        [JsonProperty(PropertyName = "default")]
        public string DefaultRegion { get; set; }

        [JsonProperty(PropertyName = "regions")]
        public List<RemoteConnectionSettings> ServersConnectionSettings { get; set; }
    }
}
