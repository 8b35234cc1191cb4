/*
 * Describes a raw server call as strings plus a header list, and a response that holds the body
 * text and an integer HTTP status; both classes are sealed.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Oxygen.Ncp.Rest.Models;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    /// <summary>
    /// Raw http request command; headers, method, path, query and body are passed as strings.
    /// </summary>
    [Serializable]
    public sealed class PerformNcpServerCallMessage : MessageBase
    {
        public static readonly Guid MessageId = new Guid("{1C5BFEB4-E76F-4AD8-B939-987D7083BC99}");
        public static Type ReturnType => typeof(PerformNcpServerCallResponse);

        public PerformNcpServerCallMessage()
        {
            Id = MessageId;
        }

        public List<HttpHeaderItem> Headers { get; set; }
        public string Method { get; set; }
        public string Path { get; set; }
        public string Query { get; set; }
        public string Body { get; set; }
    }

    [Serializable]
    public sealed class PerformNcpServerCallResponse
    {
        public string ResponseBody { get; set; }

        /// <summary>
        /// A plain int rather than the HttpStatusCode enum that AcpGetResponse uses, so a status
        /// such as 404 is stored as the number itself.
        /// </summary>
        public int HttpStatusCode { get; set; }
    }
}
