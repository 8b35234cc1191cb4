/*
 * Runs ACP client requests and subscriptions on thread-pool threads and reports their outcomes
 * through SendEvent from HostBaseService. Get and Post queue the request and return at once. Each
 * response the client passes to its callback is wrapped in AcpClientResponseReceivedArgs and sent
 * under the ResponseReceived event name. Subscribe works the same way for notifications, which are
 * sent under NotificationReceived with the caller's subscription id attached.
 */
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Acp;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using DryIocAttributes;
using System;

namespace Dalrotia.Spotlight.Service.Core.Services
{
    [ExportEx(typeof(IAcpClientServiceHost))]
    public class HostAcpClientService : HostBaseService, IAcpClientServiceHost
    {
        private readonly IAcpClient _acpClient;
        private readonly ITaskRunner _taskRunner;

        public event EventHandler<AcpClientResponseReceivedArgs> ResponseReceived;
        public event EventHandler<AcpClientNotificationReceivedArgs> NotificationReceived;

        public HostAcpClientService(
            IHostCommunicationService host,
            IAcpClient acpClient,
            ITaskRunner taskRunner)
            : base(host)
        {
            _acpClient = acpClient;
            _taskRunner = taskRunner;
        } 

        /// <summary>
        /// Hands HostBaseService the client-side interface type for this service.
        /// </summary>
        protected override Type ClientServiceType => typeof(IAcpClientServiceClient);

        public void Get(AcpClientRequestArgs acpClientRequestArgs)
        {
            // The call returns before the request is made. The response args carry only the
            // response, so nothing ties a ResponseReceived event to the Get or Post that caused
            // it.
            _taskRunner.StartOnThreadPoolThread(() => 
                _acpClient.Get(acpClientRequestArgs.Request, (response) => 
                    SendEvent(nameof(ResponseReceived), new AcpClientResponseReceivedArgs 
                    { 
                        Response = response 
                    })));
        }

        public void Post(AcpClientRequestArgs acpClientRequestArgs)
        {
            _taskRunner.StartOnThreadPoolThread(() => 
                _acpClient.Post(acpClientRequestArgs.Request, (response) => 
                    SendEvent(nameof(ResponseReceived), new AcpClientResponseReceivedArgs
                    {
                        Response = response
                    })));
        }

        public void Subscribe(AcpClientSubscribeArgs acpClientSubscribeArgs)
        {
            // Copying SubscriptionId into every notification lets the receiver tell apart
            // notifications from different subscriptions that share the one event name.
            _taskRunner.StartOnThreadPoolThread(() => 
                _acpClient.Subscribe(
                            acpClientSubscribeArgs.Host, 
                            acpClientSubscribeArgs.Path, 
                            (notification) => 
                                SendEvent(nameof(NotificationReceived), new AcpClientNotificationReceivedArgs
                                {
                                    Notification = notification,
                                    SubscriptionId = acpClientSubscribeArgs.SubscriptionId
                                })));
        }
    }
}
