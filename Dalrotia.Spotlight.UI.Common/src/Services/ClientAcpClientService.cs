/*
 * Client side of an IPC service that sends ACP get, post and subscribe requests to the host and
 * routes replies to per-request callbacks. The callback overloads store a handler, keyed by
 * request id or by a fresh subscription Guid, and then send through the args-based methods, which
 * call BeginSendCommand with DefaultResponse as the expected reply. Replies come back through
 * ResponseReceived and NotificationReceived, which the constructor wires to the private dispatch
 * methods. A response handler is used once and dropped, while a notification handler stays
 * registered for every notification on its subscription.
 */
using System;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Acp;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.UI.Common.Services
{
    [ExportEx(typeof(IAcpClientServiceClient)), ExportEx(typeof(IAcpClient))]
    public class ClientAcpClientService : ClientBaseService, IAcpClientServiceClient, IAcpClient
    {
        protected override Type HostServiceType => typeof(IAcpClientServiceHost);
        private readonly ILogger _logger = LoggerFactory.GetLogger<ClientAcpClientService>(Component.UiCommon);

        public ClientAcpClientService(IClientCommunicationService communicationService)
            : base(communicationService)
        {
            // These handlers run whenever the events are raised; they look up the stored callback
            // and isolate its exceptions.
            ResponseReceived += OnResponseReceived;
            NotificationReceived += OnNotificationReceived;
        }

        #region Implementation of IAcpClientServiceBase
        public void Get(AcpClientRequestArgs acpClientRequestArgs)
        {
            BeginSendCommand<DefaultResponse>(acpClientRequestArgs);
        }

        public void Post(AcpClientRequestArgs acpClientRequestArgs)
        {
            BeginSendCommand<DefaultResponse>(acpClientRequestArgs);
        }

        public void Subscribe(AcpClientSubscribeArgs acpClientSubscribeArgs)
        {
            BeginSendCommand<DefaultResponse>(acpClientSubscribeArgs);
        }

        public event EventHandler<string> ResponseError;
        #endregion

        #region Implementation of IAcpClient
        public void Get(Request request, Action<Response> responseHandler)
        {
            // The handler is stored before the request is sent, so a fast reply still finds it; a
            // second request with the same Id replaces the earlier handler, which then never runs.
            _responseHandlerMap[request.Id] = responseHandler;
            Get(new AcpClientRequestArgs {Request = request});
        }

        public void Post(Request request, Action<Response> responseHandler)
        {
            _responseHandlerMap[request.Id] = responseHandler;
            Post(new AcpClientRequestArgs {Request = request});
        }

        public void Subscribe(string host, string path, Action<Notification> notificationHandler)
        {
            // Each call gets a new Guid, so subscribing twice to the same host and path registers
            // two independent handlers.
            var subscriptionId = Guid.NewGuid();
            _notificationHandlerMap[subscriptionId] = notificationHandler;
            Subscribe(new AcpClientSubscribeArgs {Host = host, Path = path, SubscriptionId = subscriptionId});
        }

        public event EventHandler<AcpClientResponseReceivedArgs> ResponseReceived;
        public event EventHandler<AcpClientNotificationReceivedArgs> NotificationReceived;
        #endregion

        /// <summary>
        /// Concurrent maps let handlers be registered on one thread and looked up or removed on the
        /// thread that delivers replies.
        /// </summary>
        private readonly System.Collections.Concurrent.ConcurrentDictionary<string, Action<Response>> _responseHandlerMap = new System.Collections.Concurrent.ConcurrentDictionary<string, Action<Response>>();
        private readonly System.Collections.Concurrent.ConcurrentDictionary<Guid, Action<Notification>> _notificationHandlerMap = new System.Collections.Concurrent.ConcurrentDictionary<Guid, Action<Notification>>();
    
        private void OnResponseReceived(object sender, AcpClientResponseReceivedArgs e)
        {
            // TryRemove makes each response handler one-shot; a reply whose id is unknown or
            // already handled is ignored.
            if (_responseHandlerMap.TryRemove(e.Response.Id, out var responseHandler))
            {
                try
                {
                    responseHandler(e.Response);
                }
                catch (Exception ex)
                {
                    // A failing handler is logged and reported through ResponseError with only the
                    // message; the exception is not rethrown, so later replies are still
                    // dispatched.
                    _logger.Error(ex, "Unhandled exception handling response with id {Id}", e.Response.Id);
                    ResponseError?.Invoke(this, ex.Message);
                }
            }
        }

        private void OnNotificationReceived(object sender, AcpClientNotificationReceivedArgs e)
        {
            // TryGetValue leaves the handler in place, so it receives every notification for that
            // subscription; its failures are logged but, unlike responses, not raised through
            // ResponseError.
            if (_notificationHandlerMap.TryGetValue(e.SubscriptionId, out var notificationHandler))
            {
                try
                {
                    notificationHandler(e.Notification);
                }
                catch (Exception ex)
                {
                    _logger.Error(ex, "Unhandled exception handling notification with id {Id}", e.SubscriptionId);
                }
            }
        }
    }
}
