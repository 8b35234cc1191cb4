/*
 * Serializes and deserializes with Newtonsoft.Json using one settings object. That object is built
 * at construction from every registered provider's converter, and null properties are left out
 * when writing.
 */
using System.Collections.Generic;
using System.Linq;
using DryIocAttributes;
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Common.Utils.Serialization
{
    [ExportEx(typeof(IJsonConverter))]
    public class JsonConverter : IJsonConverter
    {
        private readonly JsonSerializerSettings _jsonSerializerSettings;

        public JsonConverter(IEnumerable<IJsonConverterProvider> converterProviders)
        {
            _jsonSerializerSettings = new JsonSerializerSettings
            {
                Converters = converterProviders.Select(provider => provider.Converter).ToList(),
                NullValueHandling = NullValueHandling.Ignore
            };
        }

        public string SerializeObject<T>(T data)
        {
            return JsonConvert.SerializeObject(data, _jsonSerializerSettings);
        }

        public T Deserialize<T>(string rawJsonString)
        {
            return JsonConvert.DeserializeObject<T>(rawJsonString, _jsonSerializerSettings);
        }
    }
}
