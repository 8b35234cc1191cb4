/*
 * Answers VPN status requests locally by reading the current connection status and traffic-limit
 * state from the VPN providers, without contacting the NCP service. The untyped
 * IMessageHandler.Handle delegates to the typed version, so both entry points share one
 * implementation and the same id check.
 */
using System;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments;
using Dalrotia.Spotlight.Service.Core.Services.Vpn;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers
{
    [ExportEx(typeof(IMessageHandler))]
    internal sealed class VpnStatusMessageHandler : IMessageHandler, IMessageHandler<VpnStatus>
    {
        private readonly IVpnConnectionStatusProvider _connectionStatusProvider;
        private readonly IVpnTrafficInfoProvider _trafficInfoProvider;

        public VpnStatusMessageHandler(IVpnConnectionStatusProvider connectionStatusProvider, 
                                        IVpnTrafficInfoProvider trafficInfoProvider)
        {
            _connectionStatusProvider = connectionStatusProvider;
            _trafficInfoProvider = trafficInfoProvider;
        }
        public bool CanHandle(MessageBase message)
        {
            return message.Id == VpnStatusMessage.MessageId;
        }

        /// <summary>
        /// The explicit implementation lets callers holding IMessageHandler receive the typed reply
        /// as a plain MessageBase.
        /// </summary>
        MessageBase IMessageHandler.Handle(MessageBase message) => Handle(message);

        public MessageBase<VpnStatus> Handle(MessageBase message)
        {
            // A message with another id throws rather than returning a false result.
            if (!CanHandle(message))
            {
                throw new InvalidOperationException($"Cannot handle this message: {message.Id}");
            }

            return new MessageBase<VpnStatus>
            {
                Result = true,
                Payload = new VpnStatus
                {
                    IsConnected = _connectionStatusProvider.GetStatus() == VpnConnectionStatus.Connected,
                    IsDataLimitReached = _trafficInfoProvider.IsTrafficLimitReached()
                }
            };
        }
    }
}
