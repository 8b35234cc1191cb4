/*
 * Describes one certificate as read from JSON by Newtonsoft.Json, with each property bound to a
 * snake_case key. All values, including the validity dates, stay as raw strings and are not parsed
 * or checked here.
 */
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.DTO.RuleDetails;


public class CertificateData
{
    [JsonProperty("issuer")]
    public string Issuer { get; set; }

    [JsonProperty("subject")]
    public string Subject { get; set; }

    [JsonProperty("algorithm")]
    public string Algorithm { get; set; }

    [JsonProperty("valid_from")]
    public string ValidFrom { get; set; }

    [JsonProperty("valid_until")]
    public string ValidUntil { get; set; }

    [JsonProperty("thumbprint")]
    public string Thumbprint { get; set; }
    
    [JsonProperty("serial_number")]
    public string SerialNumber { get; set; }

    [JsonProperty("validation_code")]
    public string ValidationCode { get; set; }
}
