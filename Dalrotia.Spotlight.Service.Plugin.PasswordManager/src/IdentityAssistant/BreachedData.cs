/*
 * Result of a breach lookup, serialized as foundBreaches and amountBreaches; BreachesCount is
 * nullable.
 */
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.IdentityAssistant
{
    public class BreachedData
    {
        [JsonProperty(PropertyName = "foundBreaches")]
        public bool HasBreaches { get; set; }

        [JsonProperty(PropertyName = "amountBreaches")]
        public int? BreachesCount { get; set; }
    }
}
