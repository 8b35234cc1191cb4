/*
 * JSON shape of a general-serialization JWS: a base64url payload plus an array of signatures.
 */
using Newtonsoft.Json;

namespace Dalrotia.Common.JWT
{
  public class GeneralJws
  {
    [JsonProperty("payload")]
    public string Payload { get; set; }

    [JsonProperty("signatures")]
    public Signature[] Signatures { get; set; }
  }
}
