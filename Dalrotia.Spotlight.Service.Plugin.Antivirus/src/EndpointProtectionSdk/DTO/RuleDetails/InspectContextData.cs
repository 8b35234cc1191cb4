/*
 * Holds the numeric id and type of an inspection context from a rule event's JSON, with no mapping
 * of those numbers here.
 */
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.DTO.RuleDetails
{
    public class InspectContextData
    {
        [JsonProperty("inspect_id")] public int InspectId { get; set; }

        [JsonProperty("inspect_type")] public int InspectType { get; set; }
    }
}
