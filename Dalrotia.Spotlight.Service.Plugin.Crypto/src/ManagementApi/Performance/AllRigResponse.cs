/*
 * Deserialization target for the all-rigs response: the account guid plus the rig list that
 * Performance maps one rig at a time.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Performance
{
    internal struct AllRigResponse
    {
        [JsonProperty("accountGuid")]
        public string SelsarexAccount { get; set; }

        [JsonProperty("rigs")]
        public IEnumerable<RigStatsResponse> Rigs { get; set; }
    }
}
