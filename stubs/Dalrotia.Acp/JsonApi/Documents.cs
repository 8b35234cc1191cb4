// Replaces Document, SingleResourceDocument<T>, CollectionResourceDocument<T> and Error of the maker's Dalrotia.Acp library (JSON:API top level).
using System.Collections.Generic;
using Dalrotia.Acp.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrotia.Acp.Messages.JsonApi
{
    /// <summary>A JSON:API top-level document: primary data in the subclasses, "errors", "meta"; other members are kept.</summary>
    public abstract class Document
    {
        [JsonProperty("errors", NullValueHandling = NullValueHandling.Ignore)]
        public List<Error> Errors { get; set; }

        [JsonProperty("meta", NullValueHandling = NullValueHandling.Ignore)]
        public JsonObjectWrapper Meta { get; set; }

        [JsonExtensionData]
        public IDictionary<string, JToken> AdditionalMembers { get; set; }

        public override string ToString() => JsonConvert.SerializeObject(this, AcpMessageSerializer.PayloadSettings);
    }

    /// <summary>{"data":{resource}}</summary>
    public class SingleResourceDocument<T> : Document
    {
        [JsonProperty("data", NullValueHandling = NullValueHandling.Ignore)]
        public Resource<T> Data { get; set; }
    }

    /// <summary>{"data":[resource, ..]}</summary>
    public class CollectionResourceDocument<T> : Document
    {
        [JsonProperty("data", NullValueHandling = NullValueHandling.Ignore)]
        public List<Resource<T>> Data { get; set; }
    }

    /// <summary>A JSON:API error object.</summary>
    public class Error
    {
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }

        [JsonProperty("status", NullValueHandling = NullValueHandling.Ignore)]
        public string Status { get; set; }

        [JsonProperty("code", NullValueHandling = NullValueHandling.Ignore)]
        public string Code { get; set; }

        [JsonProperty("title", NullValueHandling = NullValueHandling.Ignore)]
        public string Title { get; set; }

        [JsonProperty("detail", NullValueHandling = NullValueHandling.Ignore)]
        public string Detail { get; set; }

        [JsonProperty("source", NullValueHandling = NullValueHandling.Ignore)]
        public JObject Source { get; set; }

        public override string ToString() => JsonConvert.SerializeObject(this, AcpMessageSerializer.PayloadSettings);
    }
}
