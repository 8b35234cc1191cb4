/*
 * Wallet address, serialized under the JSON name "address".
 */
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces.Supplemental
{
    public struct WalletAddress
    {
        [JsonProperty(PropertyName = "address")]
        public string Key { get; set; }
    }
}
