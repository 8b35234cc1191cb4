/*
 * Json.NET target for one rig with its performance figures, used both for the single-rig GET and
 * for each item of the all-rigs list.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Performance
{
    internal class RigStatsResponse
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string RigName { get; set; }

        [JsonProperty("isMining")]
        public bool IsMining { get; set; }

        [JsonProperty("gpu")]
        public string GpuName { get; set; }

        [JsonProperty("createDate")]
        public DateTime CreateDate { get; set; }

        [JsonProperty("registrationDate")]
        public DateTime RegistrationDate { get; set; }

        [JsonProperty("lastModifiedDate")]
        public DateTime LastModifiedDate { get; set; }

        [JsonProperty("hashRate")]
        public double HashRate { get; set; }

        [JsonProperty("sharesPerSecond")]
        public double SharesPerSecond { get; set; }

        /// <summary>
        /// Required.AllowNull makes the property mandatory but nullable: Json.NET throws if
        /// performanceSamples is absent, yet accepts an explicit null.
        /// </summary>
        [JsonProperty("performanceSamples", Required = Required.AllowNull)]
        public IEnumerable<double> PerformanceSamples { get; set; }
    }
}
