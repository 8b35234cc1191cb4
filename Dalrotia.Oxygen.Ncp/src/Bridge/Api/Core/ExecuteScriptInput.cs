using Newtonsoft.Json;

namespace Dalrotia.Oxygen.Ncp.Bridge.Api.Core
{
    public class ExecuteScriptInput
    {
        /// <summary>
        /// Id of Message to be run
        /// </summary>
        [JsonProperty("messageId")]
        public string MessageId { get; set; }

        /// <summary>
        /// The time in Milliseconds to run for before quitting
        /// </summary>
        [JsonProperty("maxExecutionTime")]
        public int MaxExecutionTime { get; set; }

        /// <summary>
        /// Will be run in asynch (non-blocking) if ScriptMode != "sync"
        /// </summary>
        [JsonProperty("scriptMode")]
        public string ScriptMode { get; set; }
        /// <summary>
        /// Additonal parameters to be sent and accesible by the script
        /// </summary>
        [JsonProperty("additionalparams")]
        public string AdditionalParams { get; set; }
        public static readonly string ApiName = "executeScript";
    }
}
