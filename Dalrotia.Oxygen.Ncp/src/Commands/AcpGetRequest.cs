/*
 * Defines a request that carries only a Path, and a response that holds an HTTP status and a
 * string payload; the JsonProperty attributes make the response serialize as statusCode and
 * payload.
 */
using System;
using System.Net;
using Newtonsoft.Json;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    [Serializable]
    public class AcpGetRequest : MessageBase
    {
        public static readonly Guid MessageId = new Guid("{5BC4B8A2-8F19-45C5-951A-08DE1940F8A5}");

        public AcpGetRequest()
        {
            Id = MessageId;
        }

        public string Path { get; set; }
    }

    [Serializable]
    public class AcpGetResponse
    {
        [JsonProperty("statusCode")]
        public HttpStatusCode StatusCode { get; set; }

        [JsonProperty("payload")]
        public string Payload { get; set; }
    }
}
