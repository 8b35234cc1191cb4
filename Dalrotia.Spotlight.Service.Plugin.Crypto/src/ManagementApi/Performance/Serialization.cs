/*
 * Internal structs whose fields Newtonsoft.Json maps to the JSON keys named in each JsonProperty
 * attribute. They cover payloads for one rig, for all rigs, and for a stats update.
 */
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Performance
{
    internal struct RigArgs
    {
        [JsonProperty("name")]
        public string RigName;

        [JsonProperty("gpu")]
        public string Gpu;

        [JsonProperty("isMining")]
        public bool IsMining;
    }

    internal struct AllRigArgs
    {
        /// <summary>
        /// This field is serialized under the snake_case key perf_history, unlike the camelCase
        /// keys used elsewhere.
        /// </summary>
        [JsonProperty("perf_history")]
        public bool GetPerformanceHistory;
    }

    internal struct UpdateRigStatsArgs
    {
        [JsonProperty("hashrate")]
        public double HashRate;
    }
}
