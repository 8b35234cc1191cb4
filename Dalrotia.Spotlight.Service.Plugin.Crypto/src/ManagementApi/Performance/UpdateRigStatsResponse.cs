/*
 * Json.NET target for the reply to a stats post, carrying only the interval the backend sets.
 */
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Performance
{
    internal class UpdateRigStatsResponse
    {
        [JsonProperty("statsInterval")]
        public int StatsInterval { get; set; }
    }
}
