/*
 * One JWS signature entry: a base64url protected header, the signature text and an optional
 * unprotected header.
 */
using Newtonsoft.Json;

namespace Dalrotia.Common.JWT
{
  public class Signature
  {
    [JsonProperty("protected")]
    public string Protected { get; set; }

    [JsonProperty("signature")]
    public string SignatureData { get; set; }

    [JsonProperty("header")]
    public UnprotectedHeader Header { get; set; }
  }
}
