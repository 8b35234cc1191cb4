/*
 * Checks an app-events request before it is processed. The request must be a POST, carry a data
 * resource, and hold metadata with a non-empty token. It returns the resource together with the
 * parsed metadata. Each failure is a ResourceCreateException whose status and errors
 * AppEventsProxy sends back unchanged.
 */
using System;
using System.Net;
using Dalrotia.Acp;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Acp.Resources.Common;
using Dalrotia.Spotlight.Common.Utils.Serialization;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.AARRR;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.AppEvents
{
    [ExportEx(typeof(IAppEventsRequestValidator))]
    internal class AppEventsRequestValidator : IAppEventsRequestValidator
    {
        private readonly IJsonConverter _jsonConverter;

        public AppEventsRequestValidator(IJsonConverter jsonConverter)
        {
            _jsonConverter = jsonConverter;
        }

        public (Resource<AppEvent> appEvents, AppEventMetaData metaData) Validate(
            Request<AppEvent> request)
        {
            // A null request also fails here, because null?.Verb is null, which is not "POST".
            // Both cases get 405 with an empty error list.
            if (request?.Verb != "POST")
            {
                throw new ResourceCreateException(HttpStatusCode.MethodNotAllowed, Array.Empty<Error>());
            }

            var appEvents = request.Payload?.Data;
            if (appEvents == null)
            {
                throw CreateException(HttpStatusCode.BadRequest, "App-event is empty",
                    "The resource<app-event> is not filled.");
            }

            // Meta may be absent, so the converter receives null in that case. Either a null
            // result or an empty token leads to the 400 below.
            var eventData = _jsonConverter.Deserialize<AppEventMetaData>(appEvents.Meta?.Data);
            if (string.IsNullOrEmpty(eventData?.Token))
            {
                throw CreateException(HttpStatusCode.BadRequest, "Token is missing",
                    "The resource<app-event> does not contain a token in meta data.");
            }

            return (appEvents, metaData: eventData);
        }

        /// <summary>
        /// Builds a ResourceCreateException with a single error from the given title and detail.
        /// </summary>
        private static ResourceCreateException CreateException(HttpStatusCode statusCode, string title, string detail)
        {
            return new ResourceCreateException(
                statusCode,
                new Error
                {
                    Detail = detail,
                    Title = title
                });
        }
    }
}
