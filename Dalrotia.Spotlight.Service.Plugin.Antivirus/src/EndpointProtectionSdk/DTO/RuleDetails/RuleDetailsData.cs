/*
 * Holds the top-level JSON of a rule event, combining the inspection context, file, digital
 * signature and network sections. Each nested object is null when its key is absent, and EventTime
 * stays a raw string.
 */
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.DTO.RuleDetails
{
    public class RuleDetailsData
    {
        [JsonProperty("version")] public int Version { get; set; }

        [JsonProperty("event_time")] public string EventTime { get; set; }

        [JsonProperty("inspect_context")] public InspectContextData InspectContext { get; set; }

        [JsonProperty("file")] public FileData File { get; set; }

        [JsonProperty("digital_signatures")] public DigitalSignaturesData DigitalSignatures { get; set; }

        [JsonProperty("network")] public NetworkData Network { get; set; }
    }
}
