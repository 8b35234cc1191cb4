/*
 * Parses the pricing response into ExchangeRate rows. The "conversionRateMap" object is read
 * through ExchangeRatesJsonConverter into a dictionary. Each entry becomes one row whose Currency
 * is the key and whose CurrencyToCompare is the response's symbol.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces.Supplemental;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
// ReSharper disable UnusedMember.Local
// ReSharper disable UnusedAutoPropertyAccessor.Local

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Pricing
{
    public static partial class ResultDeserializer
    {
        private struct ExchangeRatesResult
        {
            [JsonProperty("symbol")]
            public string Symbol { get; set; }

            [JsonProperty("conversionRateMap")]
            [JsonConverter(typeof(ExchangeRatesJsonConverter))]
            public IDictionary<string, double> ExchangeRates { get; set; }
        }

        public partial class ExchangeRatesJsonConverter : JsonConverter
        {
            /// <summary>
            /// Writing is unsupported; because CanWrite returns false, Json.NET does not call this
            /// method.
            /// </summary>
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }

            public override bool CanConvert(Type objectType)
            {
                // Accepts any type assignable to IDictionary<string, double>, such as the
                // interface itself or Dictionary<string, double>.
                return typeof(IDictionary<string, double>).IsAssignableFrom(objectType);
            }

            public override bool CanWrite => false;
        }

        public static IEnumerable<ExchangeRate> DeserializeExchangeRate(string backendResponse)
        {
            var json = JsonConvert.DeserializeObject<ExchangeRatesResult>(backendResponse);

            // Example: {"symbol":"A","conversionRateMap":{"B":2.5}} yields one row with Currency
            // B, CurrencyToCompare A and Rate 2.5. Select is deferred, so rows are built as the
            // caller enumerates, and a null map throws here at once.
            return json.ExchangeRates.Select(er => new ExchangeRate
            {
                Currency = er.Key,
                CurrencyToCompare = json.Symbol,
                Rate = er.Value
            });
        }
    }
}
