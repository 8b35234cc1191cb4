/*
 * A Newtonsoft JSON model describing a bridge and its content: name, URL, content type, length,
 * digest, an optional version and a content date, each mapped to a camelCase key.
 */
using JetBrains.Annotations;
using Newtonsoft.Json;

namespace Dalrotia.Oxygen.Ncp.Rest.Models
{
    [UsedImplicitly(ImplicitUseTargetFlags.WithMembers)]
    public class BridgeReference
    {
        [JsonProperty("bridgeName")]
        public string BridgeName { get; set; }

        [JsonProperty("bridgeUrl")]
        public string BridgeUrl { get; set; }

        [JsonProperty("contentType")]
        public string ContentType { get; set; }

        [JsonProperty("contentLength")]
        public int ContentLength { get; set; }

        [JsonProperty("contentDigest")]
        public string ContentDigest { get; set; }

        [JsonProperty("version")]
        public int? Version { get; set; }

        [JsonProperty("contentDate")]
        public long ContentDate { get; set; }

        /// <summary>
        /// Renders the whole object as its JSON form, so a log line shows the same keys the model
        /// serializes to.
        /// </summary>
        public override string ToString() => JsonConvert.SerializeObject(this);
    }
}
