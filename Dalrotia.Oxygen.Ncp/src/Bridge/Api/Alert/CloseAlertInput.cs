using Newtonsoft.Json;

namespace Dalrotia.Oxygen.Ncp.Bridge.Api.Alert
{
    public class CloseAlertInput
    {
        /// <summary>
        /// Message to be opened
        /// </summary>
        [JsonProperty("messageId")]
        public string MessageId { get; set; }

        /// <summary>
        /// Closing Reason for updating local inbox
        /// </summary>
        [JsonProperty("closingReason")]
        public string ClosingReason { get; set; }

        public static readonly string ApiName = "closeAlert";
    }
}
