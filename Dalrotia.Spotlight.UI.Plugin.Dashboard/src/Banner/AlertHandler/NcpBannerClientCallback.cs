/*
 * Sits in front of the product bridge callback and replaces any earlier INcpProductCallback
 * export. It diverts alert messages to the alert handler and passes every other command to the
 * base implementation.
 */
using System.Threading.Tasks;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.UI.Common.Ncp;
using Dalrotia.Oxygen.Ncp;
using Dalrotia.Oxygen.Ncp.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard.Banner.AlertHandler
{
    [ExportEx(typeof(INcpProductCallback), IfAlreadyExported = IfAlreadyExported.Replace)]
    internal sealed class NcpBannerClientCallback : NcpClientCallback
    {
        private readonly INcpAlertApiHandler _alertHandler;

        public NcpBannerClientCallback(
            INcpServiceClient client,
            INcpAlertApiHandler  alertHandler)
            : base(client)
        {
            _alertHandler = alertHandler;
        }

        public override MessageBase<T> SendCommand<T>(MessageBase args)
        {
            if (TryHandlingRequest(args, out var output))
            {
                // The cast succeeds only when T is Status, because NcpAlertApiHandler answers with
                // MessageBase<Status> on every path.
                return (MessageBase<T>)output;
            }

            return base.SendCommand<T>(args);
        }

        public override Task<MessageBase<T>> SendCommandAsync<T>(MessageBase args)
        {
            // Runs the synchronous path on a pool thread, so close-alert subscribers may be called
            // off the UI thread.
            return Task.Run(() => SendCommand<T>(args));
        }

        private bool TryHandlingRequest(MessageBase args, out MessageBase output)
        {
            if (args is AlertApiMessage request)
            {
                output = _alertHandler.Process(request);
                return true;
            }

            output = null;
            return false;
        }
    }
}
