/*
 * Builds immutable close-alert arguments from a JSON payload with messageId and closingReason
 * keys. FromJson is the only way to create an instance.
 */
using System;
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.UI.Common.Ncp.Bridge.Api
{
    public sealed class CloseAlertArguments
    {
        private CloseAlertArguments(string messageId, string closingReason)
        {
            MessageId = messageId;
            ClosingReason = closingReason;
        }

        /// <summary>
        /// Keys are matched through the JsonProperty names on JsonParameters, and an absent key
        /// leaves its property null.
        /// </summary>
        public static CloseAlertArguments FromJson(string json)
        {
            var jsonObject = JsonConvert.DeserializeObject<JsonParameters>(json);

            return new CloseAlertArguments(jsonObject.MessageId, jsonObject.ClosingReason);
        }

        public string MessageId { get; }

        public string ClosingReason { get; }

        [Serializable]
        private sealed class JsonParameters
        {
            [JsonProperty("messageId")]
            public string MessageId { get; set; }

            [JsonProperty("closingReason")]
            public string ClosingReason { get; set; }
        }
    }
}
