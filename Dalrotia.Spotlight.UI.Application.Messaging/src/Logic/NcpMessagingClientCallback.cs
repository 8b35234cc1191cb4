/*
 * A product callback that answers alert API messages through the alert handler and forwards every
 * other command to the base client callback. The async path runs the same routing on a thread-pool
 * thread.
 */
using System.Threading.Tasks;
using Dalrotia.Oxygen.Ncp;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Oxygen.Ncp.Db;
using Dalrotia.Spotlight.Common.Interface.Services;
using DryIocAttributes;
using Serilog;
using Dalrotia.Spotlight.UI.Application.Messaging.Interfaces;
using Dalrotia.Spotlight.UI.Common.Ncp;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Logic
{
    /// <summary>
    /// Replaces any earlier INcpProductCallback export, so resolving the callback yields this
    /// routing version.
    /// </summary>
    [ExportEx(typeof(INcpProductCallback), IfAlreadyExported = IfAlreadyExported.Replace)]
    public class NcpMessagingClientCallback : NcpClientCallback
    {
        // alert
        private readonly INcpAlertApiHandler _alertHandler;
        

        public NcpMessagingClientCallback(INcpServiceClient client, INcpAlertApiHandler alertHandler) : base(client)
        {
            _alertHandler = alertHandler;
        }

        public override MessageBase<T> SendCommand<T>(MessageBase args)
        {
            if (TryHandlingRequest(args, out var output))
            {
                // The cast requires the handler's response to match the caller's T; otherwise it
                // throws InvalidCastException.
                return (MessageBase<T>) output;
            }

            return base.SendCommand<T>(args);
        }

        public override Task<MessageBase<T>> SendCommandAsync<T>(MessageBase args)
        {
            return Task.Run(() => SendCommand<T>(args));
        }

        private bool TryHandlingRequest(MessageBase args, out MessageBase output)
        {
            if (args is AlertApiMessage alert)
            {
                output = _alertHandler.Process(alert);
                return true;
            }
            output = null;
            return false;
        }
    }
}
