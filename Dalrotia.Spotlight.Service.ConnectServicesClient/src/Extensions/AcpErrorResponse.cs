/*
 * Holds an HTTP status code and a read-only collection of errors from a failed response;
 * DefaultResponseConverter deserializes a 451 body into this type so it can inspect the code of
 * the first error.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Converters;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Extensions
{
    public class AcpErrorResponse : IErrorContainer
    {
        public AcpErrorResponse(HttpStatusCode statusCode, IReadOnlyCollection<Error> errors = null)
        {
            StatusCode = statusCode;
            // A null errors argument becomes an empty array, so Errors is never null when built
            // through this constructor.
            Errors = errors ?? Array.Empty<Error>();
        }

        /// <summary>
        ///     Gets status code
        /// </summary>
        public HttpStatusCode StatusCode { get; }

        /// <summary>
        ///     Gets optional errors that caused the operation to fail.
        /// </summary>
        public IReadOnlyCollection<Error> Errors { get; }
    }
}
