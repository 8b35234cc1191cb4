using System;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Pricing
{
    public static partial class ResultDeserializer
    {
        public partial class ExchangeRatesJsonConverter
        {
            /// <summary>
            /// Reads the rate map, one currency name to its rate each; a missing map stays null.
            /// </summary>
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                if (reader.TokenType == JsonToken.Null)
                {
                    return null;
                }

                return JObject.Load(reader).Properties().ToDictionary(p => p.Name, p => p.Value.Value<double>());
            }
        }
    }
}
