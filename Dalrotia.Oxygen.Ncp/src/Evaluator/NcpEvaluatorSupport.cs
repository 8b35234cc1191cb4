/*
 * Builds the JavaScript statement that hands a message id and display context to
 * PlatformBridge.processSync as "setMessageId", and holds the display context names used for it.
 */
using Dalrotia.Common.Guards;
using Newtonsoft.Json;

namespace Dalrotia.Oxygen.Ncp.Evaluator
{
    public static class NcpEvaluatorSupport
    {
        /// <summary>
        /// One of these is sent as displayContext. NcpEvaluator always passes ContextNone.
        /// </summary>
        public static readonly string ContextAlert = "ALERT";
        public static readonly string ContextInbox = "INBOX";
        public static readonly string ContextDashboardBanner = "DASHBOARDBANNER";
        public static readonly string ContextNone = "NONE";
        public static readonly string ContextMainUiOverlay = "MAINUIOVERLAY";

        /// <summary>
        /// The same as calling the two-argument overload with ContextNone.
        /// </summary>
        public static string CreateSetMessageIdScript(string messageId) => CreateSetMessageIdScript(messageId, ContextNone);

        public static string CreateSetMessageIdScript(string messageId, string context)
        {

            var parameters = new SetMessageIdParams
            {
                MessageId = messageId,
                Context = context
            };
            // Json.NET includes these internal properties because they carry JsonProperty. The
            // result is, for example, {"messageId":"42","displayContext":"NONE"}, with the id
            // JSON-escaped, and a null id becomes null.
            var evaluatorParam = JsonConvert.SerializeObject(parameters);
            // This gives PlatformBridge.processSync("setMessageId",
            // {"messageId":"42","displayContext":"NONE"});
            return $"PlatformBridge.processSync(\"setMessageId\", {evaluatorParam});";
        }

        internal class SetMessageIdParams
        {
            [JsonProperty("messageId")]
            internal string MessageId { get; set; }

            [JsonProperty("displayContext")] 
            internal string Context { get; set; }

        }
   
    }
}
