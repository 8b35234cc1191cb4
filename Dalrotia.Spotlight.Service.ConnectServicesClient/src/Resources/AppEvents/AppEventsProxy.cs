/*
 * Serves the "launcher" /app-events resource on the message broker. Each request goes through the
 * same steps: it is validated synchronously on the broker callback, then a thread-pool task
 * enriches it through IAppEventsContributor and posts it to the backend. The backend call uses a
 * secure API service bound to the token from the request's own metadata. Each request gets exactly
 * one response through the broker: a validation error, a contribution error (500), the backend's
 * created resource (201), or a backend failure (500).
 */
using Dalrotia.Acp;
using Dalrotia.Acp.Messages;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Acp.Resources.Common;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Secure;
using DryIocAttributes;
using Serilog;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.AppEvents
{
    [ExportEx(typeof(IManagedService))]
    internal class AppEventsProxy : IStartable
    {
        private readonly IAcpMessageBroker _messageBroker;
        private readonly ITaskRunner _taskRunner;
        private readonly IAppEventsRequestValidator _requestValidator;
        private readonly ISecureApiServiceFactory _secureApiServiceFactory;
        private readonly IAppEventsContributor _appEventsContributor;
        private readonly ILogger _logger = LoggerFactory.GetLogger<AppEventsProxy>();

        public AppEventsProxy(IAcpMessageBroker messageBroker, ITaskRunner taskRunner,
            IAppEventsRequestValidator requestValidator, ISecureApiServiceFactory secureApiServiceFactory,
            IAppEventsContributor appEventsContributor)
        {
            _messageBroker = messageBroker;
            _taskRunner = taskRunner;
            _secureApiServiceFactory = secureApiServiceFactory;
            _appEventsContributor = appEventsContributor;
            _requestValidator = requestValidator;
        }

        /// <summary>
        /// The handler is live only after Start runs, and the class has no matching unregister
        /// step.
        /// </summary>
        public void Start()
        {
            _messageBroker.RegisterResource<AppEvent>(
                new ResourceLocation("launcher", "/app-events"),
                HandleMessage);
        }

        private void HandleMessage(Request<AppEvent> request)
        {
            // Invalid requests are answered inside Validate, so nothing else happens here for
            // them.
            if (!Validate(request, out var appEvent, out var metaData))
            {
                return;
            }

            // Enrichment and the backend post run off the broker callback thread. Any exception
            // other than JsonApiException is not caught within this lambda.
            _taskRunner.StartOnThreadPoolThread(async () =>
            {
                // If contribution fails, the error response has already been sent, so returning
                // here prevents a second response.
                if (!await TryUpdateDataAsync(request, appEvent))
                {
                    return;
                }

                // The token comes from metadata read before ContributeAsync cleared appEvent.Meta.
                // That is why the validator returns it separately instead of it being read from
                // the resource later.
                var token = metaData.ExtractToken();
                var service = _secureApiServiceFactory.CreateForFixedToken<AppEvent>(token);

                var response = await service.CreateAsync(appEvent);

                // On success the backend's result is relayed with 201 Created. On failure the
                // error value is put into the detail text of a 500 response.
                response.Match(
                    res => _messageBroker.HandleResponse(
                        Response.Create(request.Id, HttpStatusCode.Created, res)),
                    err => SendErrorResponse(request,
                        HttpStatusCode.InternalServerError, new Error
                        {
                            Title = "Failed to create app event",
                            Detail = $"Error: {err}"
                        }));
            });
        }

        /// <summary>
        /// Converts the validator's ResourceCreateException into an error response that uses the
        /// exception's own status and errors. It nulls the out values and returns false, so callers
        /// branch on the bool instead of catching.
        /// </summary>
        private bool Validate(Request<AppEvent> request, out Resource<AppEvent> appEvents,
            out Resources.AARRR.AppEventMetaData metaData)
        {
            try
            {
                (appEvents, metaData) = _requestValidator.Validate(request);
                return true;
            }
            catch (ResourceCreateException rce)
            {
                _logger.Error(rce, "Received invalid app-events request: {Message}", rce.Message);
                SendErrorResponse(request, rce.HttpStatusCode, rce.Errors);
                appEvents = null;
                metaData = null;
                return false;
            }
        }

        /// <summary>
        /// Only JsonApiException is handled here, for example a missing profile or device id. It is
        /// answered with 500 and the exception message as detail.
        /// </summary>
        private async Task<bool> TryUpdateDataAsync(Request request, Resource<AppEvent> appEvent)
        {
            try
            {
                await _appEventsContributor.ContributeAsync(appEvent);
                return true;
            }
            catch (JsonApiException ex)
            {
                _logger.Error(ex, "Failed to contribute data to app-event: {Message}", ex.Message);
                SendErrorResponse(request, HttpStatusCode.InternalServerError, new Error
                {
                    Title = "Failed to contribute to app-event",
                    Detail = ex.Message
                });
                return false;
            }
        }

        private void SendErrorResponse(Request request, HttpStatusCode statusCode, Error error)
        {
            SendErrorResponse(request, statusCode, new List<Error> { error });
        }

        /// <summary>
        /// An error response is a SingleResourceDocument&lt;AppEvent&gt; with only Errors set. It
        /// is matched to the request through request.Id.
        /// </summary>
        private void SendErrorResponse(Request request, HttpStatusCode statusCode, List<Error> errors)
        {
            var document = new SingleResourceDocument<AppEvent>
            {
                Errors = errors
            };
            var response = Response.Create(request.Id, statusCode, document);
            _messageBroker.HandleResponse(response);
        }
    }
}
