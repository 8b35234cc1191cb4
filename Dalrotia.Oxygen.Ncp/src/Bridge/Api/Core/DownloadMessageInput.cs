/*
 * JSON input for downloadMessage. MessageURL, digest, length and content type fill the FileStorage
 * sent to the callback, MessageId becomes its Name, and password and salt are passed alongside.
 */
using Newtonsoft.Json;

namespace Dalrotia.Oxygen.Ncp.Bridge.Api.Core
{
    public class DownloadMessageInput
    {
        [JsonProperty("messageURL")]
        public string MessageURL { get; set; }

        [JsonProperty("messageLength")]
        public int MessageLength { get; set; }

        [JsonProperty("messageDigest")]
        public string MessageDigest { get; set; }

        [JsonProperty("messageContentType")]
        public string MessageContentType { get; set; }

        [JsonProperty("messageId")]
        public string MessageId { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }

        [JsonProperty("salt")]
        public string Salt { get; set; }

        public static readonly string ApiName = "downloadMessage";
    }
}
