/*
 * Relays in-product message events from the UI to the host and fetches the current messages. The
 * four handlers are fire-and-forget: each sends its argument object under its own method name and
 * returns nothing. Only GetInProductMessages hands a response back to the caller.
 */
using System;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;

namespace Dalrotia.Spotlight.UI.Common.Services
{
    [ExportEx(typeof(INotificationServiceClient))]
    public class ClientNotificationService : ClientBaseService, INotificationServiceClient
    {
        public ClientNotificationService(IClientCommunicationService communicationService) : base(communicationService)
        {
        }
        
        /// <summary>
        /// Ties this client to the host-side notification interface that these commands target.
        /// </summary>
        protected override Type HostServiceType => typeof(INotificationServiceHost);
        
        public event EventHandler<System.EventArgs> Updated;
        public void HandleClosed(InProductMessageClosedArgs args)
        {
            // The DefaultResponse from SendCommand is thrown away here and in the next three
            // handlers, so callers never see whether the host accepted the call.
            SendCommand<DefaultResponse>(args, nameof(HandleClosed));
        }

        public void HandleCancelled(InProductMessageArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(HandleCancelled));
        }

        public void HandleShown(InProductMessageShownArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(HandleShown));
        }

        public void ExecuteAction(ExecuteActionArgs args)
        {
            SendCommand<DefaultResponse>(args, nameof(ExecuteAction));
        }

        public GetInProductMessagesResponse GetInProductMessages()
        {
            // Unlike the handlers, this call sends no argument object, only the command name.
            return SendCommand<GetInProductMessagesResponse>(nameof(GetInProductMessages));
        }
    }
}
