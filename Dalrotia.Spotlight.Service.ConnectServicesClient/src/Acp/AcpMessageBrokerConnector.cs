/*
 * Bridges the local message broker to the remote backend. On start it relays push notifications
 * from the notification connection into the broker and registers one handler for a fixed set of
 * backend routes. A request arriving on any of those routes becomes an HTTP call against the
 * configured base URI. The reply goes back to the broker as a response carrying the request's id.
 * Stop undoes both hookups, so it is meant to follow Start.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Dalrotia.Acp;
using Dalrotia.Acp.Messages;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Configuration;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Notifications;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Acp
{
    [ExportEx(typeof(IManagedService))]
    public class AcpMessageBrokerConnector : IStartStoppable
    {
        private readonly IAcpMessageBroker _messageBroker;
        private readonly IAcnsConnectionManager _acnsConnectionManager;
        private readonly ISecureRestClient _secureRestClient;
        private readonly IBackendConfiguration _backendConfiguration;
        private readonly ITaskRunner _taskRunner;

        /// <summary>
        /// Ids the broker returned for each route registration, kept so Stop unregisters exactly
        /// those routes; null until Start runs, which Stop tolerates.
        /// </summary>
        private string[] _resourceRegistrationIds;

        public AcpMessageBrokerConnector(
            IAcpMessageBroker messageBroker,
            IAcnsConnectionManager acnsConnectionManager,
            ISecureRestClient secureRestClient,
            IBackendConfiguration backendConfiguration,
            ITaskRunner taskRunner)
        {
            _messageBroker = messageBroker;
            _acnsConnectionManager = acnsConnectionManager;
            _secureRestClient = secureRestClient;
            _backendConfiguration = backendConfiguration;
            _taskRunner = taskRunner;
        }

        public void Start()
        {
            _acnsConnectionManager.NotificationReceived += AcnsConnectionNotificationReceived;
            // Each entry, including the "*" wildcard, becomes one registration under the "backend"
            // host, and all of them go to the same handler.
            var resourcesEndpoints = new[]
            {
                "/v2/device-licenses",
                "/v2/devices",
                "/v2/my-device",
                "/v2/apps",
                "/v2/device-events",
                "/v2/ipms",
                "/v2/app-instances",
                "/v2/licenses",
                "/v2/oauth",
                "/v2/users",
                "/v2/me",
                "/v2/ping",
                "/v2/payment-urls",
                "/v2/counters",
                "/v2/dashboard-urls",
                "/v2/afterinstall-urls",
                "/v2/resources",
                "/v2/ab-tests",
                "*",
            };
            // ToArray forces every registration now; a lazy sequence would register nothing until
            // enumerated, and Stop would have no ids.
            _resourceRegistrationIds = resourcesEndpoints.Select(RegisterBackendResource).ToArray();
        }

        public void Stop()
        {
            _acnsConnectionManager.NotificationReceived -= AcnsConnectionNotificationReceived;
            _resourceRegistrationIds?.ForEach(id => _messageBroker.UnregisterResource(id));
        }

        /// <summary>
        /// Blocks the broker's calling thread until the backend call finishes, then hands the
        /// response to the broker. If SendRequestAsync throws, the method ends with that failure
        /// before HandleResponse is reached.
        /// </summary>
        private void HandleBackendRequest(Request request)
        {
            // note: This ensures that even if SendRequestAsync has a problem not related to HTTP
            // (e.g. JSON deserialization or dead lock), it will schedule processing such requests 
            // on a background thread.            
            Response response = _taskRunner.RunOnThreadPoolThread(() => SendRequestAsync(request))
                .GetAwaiter()
                .GetResult();
            _messageBroker.HandleResponse(response);
        }

        private void AcnsConnectionNotificationReceived(object sender, AcnsMessageReceivedEventArgs args)
        {
            // Wraps each raw notification message and broadcasts it through the broker.
            _messageBroker.DispatchNotification(new Notification(args.Message));
        }

        private async Task<Response> SendRequestAsync(Request request)
        {
            // Normalizes the verb, e.g. "post" becomes POST, before it is sent.
            var method = new HttpMethod(request.Verb.ToUpperInvariant());
            var url = _backendConfiguration.BaseUri.AppendPath(request.Path);
            // Only GET goes out without a body; every other verb forwards the request's raw
            // payload string as the body.
            Result<Message, RestError> result = await (method == HttpMethod.Get
                ? _secureRestClient.SendAsync<Message>(method, url)
                : _secureRestClient.SendAsync<string, Message>(method, url, request.GetRawPayload()));

            // A success becomes a response tagged with the request id so the broker can pair it
            // with its caller. An error is thrown rather than returned, so no response is built
            // for it here.
            return result
                .Match(
                    message => new Response(message) { Id = request.Id },
                    error =>
                    {
                        throw new JsonApiException(error);
                    }
                );
        }

        private string RegisterBackendResource(string route) =>
            _messageBroker.RegisterResource(new ResourceLocation("backend", route), HandleBackendRequest);
    }
}
