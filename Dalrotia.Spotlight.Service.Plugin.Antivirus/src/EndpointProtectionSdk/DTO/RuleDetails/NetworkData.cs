/*
 * Holds the network endpoints of a rule event as read from JSON; unlike PortData, ports arrive as
 * strings here and are kept unparsed, along with the resolved domain.
 */
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.DTO.RuleDetails
{
    public class NetworkData
    {
        [JsonProperty("local_address")] public string LocalAddress { get; set; }

        [JsonProperty("local_port")] public string LocalPort { get; set; }

        [JsonProperty("remote_address")] public string RemoteAddress { get; set; }

        [JsonProperty("remote_port")] public string RemotePort { get; set; }

        [JsonProperty("resolved_domain")] public string ResolvedDomain { get; set; }
    }
}
