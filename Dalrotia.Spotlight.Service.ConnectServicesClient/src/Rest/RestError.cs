/*
 * Carries the error text and optional HTTP status of a failed REST call and turns it into an
 * exception on request.
 */
using System;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi;
using System.Net;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Rest
{
    public class RestError
    {
        public RestError()
        {
        }

        public RestError(string error)
        {
            Error = error;
        }

        public RestError(HttpStatusCode statusCode, string error)
        {
            StatusCode = statusCode;
            Error = error;
        }

        /// <summary>
        /// This is 0 when the error was created without a status code, for example from an
        /// exception.
        /// </summary>
        public HttpStatusCode StatusCode { get; }
        public virtual string Error { get; }

        public override string ToString() => Error;

        /// <summary>
        /// The default produces a JsonApiException that holds this error. ConnectionFailedError
        /// overrides it.
        /// </summary>
        public virtual Exception ToException(string message) => new JsonApiException(message, this);
    }
}
