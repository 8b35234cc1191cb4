using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Dalrotia.Common.JWT
{
  /// <summary>
  /// Header fields outside the signature, read only for the optional time stamp.
  /// </summary>
  public class UnprotectedHeader
  {
    /// <summary>
    /// Base64url-encoded time stamp over the signature text.
    /// </summary>
    [JsonProperty("encTS")]
    public string EncodedTimeStamp { get; set; }

    /// <summary>
    /// Dictionary for recording unparsable data encontered while deserializing from jwt string format.
    /// Additional/unknown fields go here
    /// </summary>
    [JsonExtensionData]
    public IDictionary<string, JToken> Other { get; set; }
  }
}
