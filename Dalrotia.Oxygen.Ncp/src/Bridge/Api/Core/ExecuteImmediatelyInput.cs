using Newtonsoft.Json;

namespace Dalrotia.Oxygen.Ncp.Bridge.Api.Core
{
    public class ExecuteImmediatelyInput
    {
        /// <summary>
        /// Id of Message to be run
        /// </summary>
        [JsonProperty("messageId")]
        public string MessageId { get; set; }
        /// <summary>
        /// Core handler rejects an empty body, so at least "{}" must be sent.
        /// </summary>
        public static readonly string ApiName = "executeImmediately";
    }
}
