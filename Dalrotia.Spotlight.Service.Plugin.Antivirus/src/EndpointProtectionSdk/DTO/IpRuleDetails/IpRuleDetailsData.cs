/*
 * Holds the JSON of an IP rule incident report, bound by Newtonsoft.Json through the names in each
 * JsonProperty attribute, so those strings, not the C# names, must match the incoming data.
 * Several C# names differ from their keys, such as Version for firewallVersion and RemoteAddress
 * for remoteAddr. Addresses and network identifiers stay strings, and codes such as incidentType
 * stay ints with no mapping here.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.DTO.IpRuleDetails
{
    public class IpRuleDetailsData
    {
        [JsonProperty("correlationId")] public string CorrelationId { get; set; }

        [JsonProperty("time")] public DateTime Time { get; set; }

        [JsonProperty("firewallVersion")] public string Version { get; set; }

        [JsonProperty("systemUptime")] public int SystemUptime { get; set; }

        [JsonProperty("incidentType")] public int IncidentType { get; set; }

        [JsonProperty("incidentHint")] public string IncidentHint { get; set; }

        [JsonProperty("blocked")] public bool Blocked { get; set; }

        [JsonProperty("blockPeriod")] public int BlockPeriod { get; set; }

        [JsonProperty("remotePrivate")] public bool RemotePrivate { get; set; }

        [JsonProperty("remoteAddr")] public string RemoteAddress { get; set; }

        [JsonProperty("remoteDomain")] public string RemoteDomain { get; set; }

        [JsonProperty("localAdapterType")] public int LocalAdapterType { get; set; }

        [JsonProperty("localPrivate")] public bool LocalPrivate { get; set; }

        [JsonProperty("networkId")] public string NetworkId { get; set; }

        [JsonProperty("networkName")] public string NetworkName { get; set; }

        [JsonProperty("localCategory")] public string LocalCategory { get; set; }

        [JsonProperty("localAddr")] public string LocalAddress { get; set; }

        [JsonProperty("localClass")] public string LocalClass { get; set; }

        /// <summary>
        /// Holds one PortData per port entry, and stays null when the ports key is absent.
        /// </summary>
        [JsonProperty("ports")] public List<PortData> Ports { get; set; }
    }
}
