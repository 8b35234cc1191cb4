/*
 * Request shape for the acpGetRequest call, holding a single path read from JSON.
 */
using Newtonsoft.Json;

namespace Dalrotia.Oxygen.Ncp.Bridge.Api.Product
{
    public class AcpGetRequestInput
    {
        [JsonProperty("path")]
        public string Path { get; set; }

        public const string ApiName = "acpGetRequest";
    }
}
