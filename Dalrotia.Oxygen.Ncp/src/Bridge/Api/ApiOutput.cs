/*
 * Result a handler returns. NativeBridge copies its status, error, one keyed part of Response and
 * every AdditionalValues entry into the JSON reply.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dalrotia.Oxygen.Ncp.Bridge.Api
{
    public class ApiOutput
    {
        [JsonProperty("status")]
        public Status Status { get; set; }

        [JsonProperty("error")]
        public string Error { get; set; }

        [JsonProperty("response")]
        public string Response { get; set; }

        [JsonProperty("responseKey")]
        public string ResponseKey { get; set; }

        [JsonProperty("additionalValues")]        
        public JObject AdditionalValues { get; set; }
    }
}
