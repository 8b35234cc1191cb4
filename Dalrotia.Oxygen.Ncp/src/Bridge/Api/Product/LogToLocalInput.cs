/*
 * Request shape for logToLocal: a message and a level string, expected to be one of the five
 * upper-case level constants. NativeBridge skips its debug trace for this call.
 */
using Newtonsoft.Json;

namespace Dalrotia.Oxygen.Ncp.Bridge.Api.Product
{
    public class LogToLocalInput
    {
        public static readonly string ApiName = "logToLocal";

        public const string LogModeFatal = "FATAL";
        public const string LogModeError = "ERROR";
        public const string LogModeWarn = "WARN";
        public const string LogModeInfo = "INFO";
        public const string LogModeDebug = "DEBUG";

        [JsonProperty("logMode")]
        public string LogMode { get; set; }

        [JsonProperty("logMessage")]
        public string LogMessage { get; set; }
    }
}
