/*
 * Json.NET target for a single rig as returned by the register and update calls; Performance wraps
 * the id and walletId strings into RigId and WalletAddress.
 */
using System;
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Performance
{
    internal class RigInfoResponse
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("name")]
        public string RigName { get; set; }

        [JsonProperty("isMining")]
        public bool IsMining { get; set; }

        [JsonProperty("gpu")]
        public string GpuName { get; set; }

        /// <summary>
        /// These dates are non-nullable DateTime, so a date missing from the JSON stays at
        /// DateTime.MinValue.
        /// </summary>
        [JsonProperty("createDate")]
        public DateTime CreateDate { get; set; }

        [JsonProperty("registrationDate")]
        public DateTime RegistrationDate { get; set; }

        [JsonProperty("lastModifiedDate")]
        public DateTime LastModifiedDate { get; set; }

        [JsonProperty("walletId")]
        public string WalletId { get; set; }
    }
}
