/*
 * Only ApiName is used by the handler, which parses raw JSON, so search keys are not limited to
 * these fields.
 */
using Newtonsoft.Json;

namespace Dalrotia.Oxygen.Ncp.Bridge.Api.Core
{
    public class FindMessageListInput
    {
        [JsonProperty("messageId")]
        public string MessageId { get; set; }

        [JsonProperty("messageCategory")]
        public string MessageCategory { get; set; }

        [JsonProperty("messageUniqueConstraint")]
        public string MessageUniqueConstraint { get; set; }
        public static readonly string ApiName = "findMessageList";
    }
}
