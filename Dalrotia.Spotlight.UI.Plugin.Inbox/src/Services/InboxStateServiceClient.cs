/*
 * Sends a close notification for the inbox window across the client communication layer.
 * NotifyClosed issues a command named after itself to the host service type returned by
 * HostServiceType, through the ClientBaseService base.
 */
using System;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Inbox.Services
{
    [ExportEx(typeof(IInboxStateServiceClient))]
    internal sealed class InboxStateServiceClient : ClientBaseService, IInboxStateServiceClient
    {
        public InboxStateServiceClient(IClientCommunicationService communicationService) :
            base(communicationService)
        {
        }

        protected override Type HostServiceType => typeof(IInboxStateServiceHost);

        public void NotifyClosed()
        {
            // The DefaultResponse result is not examined.
            SendCommand<DefaultResponse>(nameof(NotifyClosed));
        }
    }
}
