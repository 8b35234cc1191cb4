// Replaces Dalrotia.Acp.Common.JsonObjectWrapper of the maker's Dalrotia.Acp library: a JSON object carried as its text.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrotia.Acp.Common
{
    /// <summary>
    /// Holds a JSON object as text (Data) and is written into JSON as that object, not as a string.
    /// </summary>
    [JsonConverter(typeof(JsonObjectWrapperJsonConverter))]
    public class JsonObjectWrapper
    {
        public JsonObjectWrapper()
        {
        }

        public JsonObjectWrapper(string data)
        {
            Data = data;
        }

        /// <summary>The JSON text of the object.</summary>
        public string Data { get; set; }

        /// <summary>The wrapped JSON text, or "null" for a missing wrapper or empty text.</summary>
        public static string SerializeToJson(JsonObjectWrapper wrapper)
        {
            return string.IsNullOrWhiteSpace(wrapper?.Data) ? "null" : wrapper.Data;
        }

        /// <summary>Wraps JSON text after checking that it is one JSON object; a null text gives null.</summary>
        public static JsonObjectWrapper DeserializeFromJson(string json)
        {
            if (json == null)
            {
                return null;
            }

            var token = JToken.Parse(json);
            if (token.Type != JTokenType.Object)
            {
                throw new JsonSerializationException($"Expected a JSON object but got {token.Type}");
            }

            return new JsonObjectWrapper(token.ToString(Formatting.None));
        }

        public override string ToString() => Data;
    }

    internal sealed class JsonObjectWrapperJsonConverter : JsonConverter<JsonObjectWrapper>
    {
        public override void WriteJson(JsonWriter writer, JsonObjectWrapper value, JsonSerializer serializer)
        {
            writer.WriteRawValue(JsonObjectWrapper.SerializeToJson(value));
        }

        public override JsonObjectWrapper ReadJson(JsonReader reader, Type objectType, JsonObjectWrapper existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            return reader.TokenType == JsonToken.Null ? null : JsonObjectWrapper.DeserializeFromJson(JObject.Load(reader).ToString(Formatting.None));
        }
    }
}
