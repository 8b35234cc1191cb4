/*
 * Holds the JSON shapes for signature details: DigitalSignatureData carries one signature's fields
 * plus its list of CertificateData entries, and DigitalSignaturesData carries a signatures value
 * kept as a single string.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.DTO.RuleDetails;

public class DigitalSignatureData
{
    [JsonProperty("description")]
    public string Description { get; set; }

    [JsonProperty("more_info_link")]
    public string MoreInfoLink { get; set; }

    [JsonProperty("timestamp")]
    public string TimeStamp { get; set; }

    [JsonProperty("algorithm")]
    public string Algorithm { get; set; }

    [JsonProperty("certificate_chain")]
    public List<CertificateData> CertificateChain { get; set; }
}

public class DigitalSignaturesData
{
    [JsonProperty("signatures")] 
    public string Signatures { get; set; }
}
