/*
 * Serializes and deserializes objects with Newtonsoft.Json using one shared static settings
 * object. Null properties are left out of the output, and JsonObjectWrapper values go through the
 * wrapper's own string-based SerializeToJson and DeserializeFromJson instead of default member
 * reflection. The class is exported to DryIoc as IJsonConverter, keeping an existing export.
 */
using System.Collections.Generic;
using Dalrotia.Acp.Common;
using DryIocAttributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrotia.Common.Utils.Serialization
{
    public interface IJsonConverter
    {
        string SerializeObject<T>(T data);

        T Deserialize<T>(string rawJsonString);
    }

    [ExportEx(typeof(IJsonConverter), IfAlreadyExported.Keep)]
    public class JsonConverter : IJsonConverter
    {
        /// <summary>
        /// Both SerializeObject and Deserialize use these settings, so the converter below applies
        /// wherever a JsonObjectWrapper appears in an object graph.
        /// </summary>
        private static readonly JsonSerializerSettings JsonSerializerSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            Converters = new List<Newtonsoft.Json.JsonConverter> { new JsonObjectWrapperConverter() },
        };

        public string SerializeObject<T>(T data)
        {
            return JsonConvert.SerializeObject(data, JsonSerializerSettings);
        }

        public T Deserialize<T>(string rawJsonString)
        {
            return JsonConvert.DeserializeObject<T>(rawJsonString, JsonSerializerSettings);
        }

        private class JsonObjectWrapperConverter : JsonConverter<JsonObjectWrapper>
        {
            public override void WriteJson(JsonWriter writer, JsonObjectWrapper value, JsonSerializer serializer)
            {
                // Writes the wrapper's JSON text into the output verbatim, so it is not quoted or
                // escaped as a string value.
                writer.WriteRawValue(JsonObjectWrapper.SerializeToJson(value));
            }

            public override JsonObjectWrapper ReadJson(
                JsonReader reader,
                System.Type objectType,
                JsonObjectWrapper existingValue,
                bool hasExistingValue,
                JsonSerializer serializer)
            {
                // Loads the current token as a JObject, so the wrapper must appear in the input as
                // a JSON object. Its text form is then passed back to the wrapper to parse.
                return JsonObjectWrapper.DeserializeFromJson(JObject.Load(reader).ToString());
            }
        }
    }
}
