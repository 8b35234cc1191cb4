/*
 * JSON shape of one wallet transaction as Newtonsoft maps it: sender and recipient addresses,
 * amount, fee, a numeric timestamp and the currency.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces.Supplemental
{
    public struct Transaction
    {
        [JsonProperty(PropertyName = "fromAddress")]
        public string SenderWallet { get; set; }

        [JsonProperty(PropertyName = "toAddress")]
        public string RecipientWallet { get; set; }

        [JsonProperty(PropertyName = "value")]
        public double Amount { get; set; }

        [JsonProperty(PropertyName = "feePaid")]
        public double Fee { get; set; }

        [JsonProperty(PropertyName = "timestamp")]
        public long Timestamp { get; set; }

        [JsonProperty(PropertyName = "currency")]
        public string Currency { get; set; }

        /// <summary>
        /// StringEnumConverter reads and writes the direction as the enum member name instead of
        /// its number.
        /// </summary>
        [JsonProperty(PropertyName = "direction")]
        [JsonConverter(typeof (StringEnumConverter))]
        public TransactionType TransactionType { get; set; }
    }
}
