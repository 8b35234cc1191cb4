/*
 * Names the auth-token call and the JSON key its token travels under, and gives a shape that reads
 * that key back.
 */
using Newtonsoft.Json;

namespace Dalrotia.Oxygen.Ncp.Bridge.Api.Product
{
    internal static class GetAuthTokenInput
    {
        public static readonly string ApiName = "getPSNAuthToken";
        public static readonly string TokenKeyName = "authToken";
    }

    internal class GetAuthTokenOutput
    {
        [JsonProperty("authToken")]
        public string AuthToken { get; set; }
    }
}
