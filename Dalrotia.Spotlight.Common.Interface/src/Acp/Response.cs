/*
 * Serializable reply carrying an Id, an HTTP status code and a body string.
 */
using System;
using System.Net;

namespace Dalrotia.Spotlight.Common.Interface.Acp
{
    [Serializable]
    public class Response
    {
        /// <summary>
        /// Unlike Request, the Id is not generated here but supplied by the caller.
        /// </summary>
        public Response(string id, HttpStatusCode statusCode, string body)
        {
            Id = id;
            HttpStatusCode = statusCode;
            Body = body;
        }

        public string Id { get; set; }
        public HttpStatusCode HttpStatusCode { get; set; }
        public string Body { get; set; }
    }
}
