/*
 * Intercepts commands sent through the NCP client callback. Alert API messages are answered
 * locally by the alert handler, and every other command goes to the base implementation.
 */
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Oxygen.MtsClient.Local.Protocols.Ncp;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.UI.Common.Ncp;

namespace Dalrotia.Spotlight.UI.Plugin.Ncp.Bridge.Overlay.ApiHandlers
{
    internal sealed class ClientCallback : NcpClientCallback, IClientCallback
    {
        private readonly IAlertApiHandler _handler;

        public ClientCallback(INcpServiceClient client, IAlertApiHandler handler)
            : base(client)
        {
            _handler = handler;
        }

        public override MessageBase<T> SendCommand<T>(MessageBase args)
        {
            if (!TryHandlingRequest(args, out MessageBase response))
            {
                return base.SendCommand<T>(args);
            }

            // The caller's T must match the handler's response type; the alert handler builds
            // MessageBase<Status>, and any other T makes this cast throw.
            return (MessageBase<T>) response;
        }

        private bool TryHandlingRequest(MessageBase args, out MessageBase output)
        {
            output = null;

            // The type pattern also rejects null, which then falls through to the base
            // implementation.
            if (!(args is AlertApiMessage alertApiMessage))
            {
                return false;
            }

            output = _handler.Handle(alertApiMessage);
            
            return true;
        }
    }
}
