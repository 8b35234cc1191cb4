// Replaces Dalrotia.Acp.Messages.JsonApi.Resource<T> and Relationship of the maker's Dalrotia.Acp library: a JSON:API resource object.
using System;
using System.Collections.Generic;
using Dalrotia.Acp.Common;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrotia.Acp.Messages.JsonApi
{
    /// <summary>
    /// {"type":..,"id":..,"attributes":{..},"relationships":{"app":{"data":{"type":..,"id":..}}},"meta":{..}};
    /// members the class does not know are kept and written back.
    /// </summary>
    public class Resource<T>
    {
        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }

        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }

        [JsonProperty("attributes", NullValueHandling = NullValueHandling.Ignore)]
        public T Attributes { get; set; }

        [JsonProperty("relationships", NullValueHandling = NullValueHandling.Ignore)]
        public Dictionary<string, RelationshipCollection> Relationships { get; set; }

        [JsonProperty("meta", NullValueHandling = NullValueHandling.Ignore)]
        public JsonObjectWrapper Meta { get; set; }

        [JsonExtensionData]
        public IDictionary<string, JToken> AdditionalMembers { get; set; }

        /// <summary>Adds a to-one relationship; a second call with the same name replaces the first.</summary>
        public void AddRelationship(string name, Relationship relationship)
        {
            if (Relationships == null)
            {
                Relationships = new Dictionary<string, RelationshipCollection>(StringComparer.Ordinal);
            }

            Relationships[name] = new RelationshipCollection(relationship);
        }

        /// <summary>Null when the resource has no relationship of that name.</summary>
        public RelationshipCollection GetRelationships(string name)
        {
            return Relationships != null && name != null && Relationships.TryGetValue(name, out var relationships)
                ? relationships
                : null;
        }

        public override string ToString() => JsonConvert.SerializeObject(this, AcpMessageSerializer.PayloadSettings);
    }

    /// <summary>A resource linkage: the type and id of the related resource.</summary>
    public class Relationship
    {
        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        public string Type { get; set; }

        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }
    }

    /// <summary>
    /// The "data" of one relationship. JSON:API writes a to-one relationship as an object and a to-many one
    /// as an array; both read into Data, and each is written back in the form it came in.
    /// </summary>
    [JsonConverter(typeof(RelationshipCollectionConverter))]
    public class RelationshipCollection
    {
        public RelationshipCollection()
        {
            Data = new List<Relationship>();
            IsToMany = true;
        }

        public RelationshipCollection(Relationship relationship)
        {
            Data = relationship == null ? new List<Relationship>() : new List<Relationship> { relationship };
            IsToMany = false;
        }

        public List<Relationship> Data { get; set; }

        [JsonIgnore]
        public bool IsToMany { get; set; }

        [JsonIgnore]
        public JObject Meta { get; set; }
    }

    internal sealed class RelationshipCollectionConverter : JsonConverter<RelationshipCollection>
    {
        public override void WriteJson(JsonWriter writer, RelationshipCollection value, JsonSerializer serializer)
        {
            var obj = value.Meta != null ? (JObject)value.Meta.DeepClone() : new JObject();
            obj.Remove("data");
            var data = value.Data ?? new List<Relationship>();
            if (value.IsToMany || data.Count > 1)
            {
                obj["data"] = JArray.FromObject(data, serializer);
            }
            else
            {
                obj["data"] = data.Count == 0 ? JValue.CreateNull() : JToken.FromObject(data[0], serializer);
            }

            obj.WriteTo(writer);
        }

        public override RelationshipCollection ReadJson(JsonReader reader, Type objectType, RelationshipCollection existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }

            var obj = JObject.Load(reader);
            var data = obj["data"];
            obj.Remove("data");
            var result = new RelationshipCollection { Meta = obj.HasValues ? obj : null };
            switch (data?.Type)
            {
                case JTokenType.Array:
                    result.Data = data.ToObject<List<Relationship>>(serializer);
                    result.IsToMany = true;
                    break;
                case JTokenType.Object:
                    result.Data = new List<Relationship> { data.ToObject<Relationship>(serializer) };
                    result.IsToMany = false;
                    break;
                default:
                    result.IsToMany = false;
                    break;
            }

            return result;
        }
    }
}
