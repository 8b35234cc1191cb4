/*
 * Request shape for launchURL: an address and a launch mode, which StringEnumConverter writes and
 * reads as the enum member name rather than its number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Dalrotia.Oxygen.Ncp.Bridge.Api.Product
{
    public class LaunchURLInput
    {
        public static readonly string ApiName = "launchURL";

        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("mode")]
        [JsonConverter(typeof(StringEnumConverter))]
        public UrlLaunchMode Mode { get; set; }
    }
}
