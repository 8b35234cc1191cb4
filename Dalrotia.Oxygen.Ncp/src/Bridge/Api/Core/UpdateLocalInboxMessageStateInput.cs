using Newtonsoft.Json;

namespace Dalrotia.Oxygen.Ncp.Bridge.Api.Core
{
    public class UpdateLocalInboxMessageStateInput
    {
        /// <summary>
        /// Id of Message to be updated
        /// </summary>
        [JsonProperty("messageId")]
        public string MessageId { get; set; }

        /// <summary>
        /// The new state
        /// </summary>
        [JsonProperty("messageState")]
        public string MessageState { get; set; }
        /// <summary>
        /// Command name differs from the type name; callers must send saveLocalInboxMessageState.
        /// </summary>
        public static readonly string ApiName = "saveLocalInboxMessageState";
    }
}
