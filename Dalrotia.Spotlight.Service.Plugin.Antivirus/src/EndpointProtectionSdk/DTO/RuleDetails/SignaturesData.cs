/*
 * Wraps the list of digital signatures found under the digital_signatures key of a rule event's
 * JSON.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.DTO.RuleDetails
{
    public class SignaturesData
    {
        [JsonProperty("digital_signatures")] public List<DigitalSignatureData> Signatures { get; set; }
    }
}
