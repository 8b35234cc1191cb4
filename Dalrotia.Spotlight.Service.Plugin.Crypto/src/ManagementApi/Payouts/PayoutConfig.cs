/*
 * JSON shape of the payout configuration response: the "payoutConfig" object becomes a dictionary
 * of per-currency entries keyed by its JSON property names.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces.Supplemental;
using Newtonsoft.Json;
// ReSharper disable UnusedAutoPropertyAccessor.Global

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Payouts
{
    public class PayoutConfig
    {
        [JsonProperty("payoutConfig")]
        public Dictionary<string, CurrencyConfigEntry> CurrencyConfigEntries { get; set; }
    }
}
