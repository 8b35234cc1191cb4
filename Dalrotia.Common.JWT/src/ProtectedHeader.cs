using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Dalrotia.Common.JWT
{
  /// <summary>
  /// Decoded protected header; only alg and x5c matter to the verifier.
  /// </summary>
  public class ProtectedHeader
  {
    /// <summary>
    /// First entry is the leaf certificate, in standard base64 rather than base64url.
    /// </summary>
    [JsonProperty("x5c")]
    public string[] X509CertificateChain { get; set; }

    [JsonProperty("typ")]
    public string Type { get; set; }

    /// <summary>
    /// Should always be RS256, other algorithms are not supported
    /// </summary>
    [JsonProperty("alg")]
    public string Algorithm { get; set; }

    /// <summary>
    /// Dictionary for recording unparsable data encontered while deserializing from jwt string format.
    /// Additional/unknown fields go here
    /// </summary>
    [JsonExtensionData]
    public IDictionary<string, JToken> Other { get; set; }
  }
}
