/*
 * Replies to the network-status request with the exposed IP address in masked form, read fresh
 * from the status provider on each call.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    using Dalrotia.Oxygen.Ncp.Commands;
    using Dalrotia.Spotlight.Service.Plugin.Ncp.Interface;

    using NetworkStatus = Dalrotia.Oxygen.Ncp.Commands.NetworkStatus;

    using DryIocAttributes;

    [UsedImplicitly]
    [ExportEx(typeof(IMessageHandler))]
    internal sealed class NetworkStatusMessageHandler : IMessageHandler, IMessageHandler<NetworkStatus>
    {
        private readonly INetworkStatusProvider _networkStatusProvider;

        public NetworkStatusMessageHandler(INetworkStatusProvider networkStatusProvider)
        {
            this._networkStatusProvider = networkStatusProvider;
        }

        public bool CanHandle(MessageBase message)
        {
            return message.Id == NetworkStatusMessage.MessageId;
        }

        public MessageBase<NetworkStatus> Handle(MessageBase message)
        {
            // Only the network-status id is answered. Any other id raises
            // InvalidOperationException.
            if (this.CanHandle(message))
            {
                return new MessageBase<NetworkStatus>
                           {
                               Result = true,
                               Payload = new NetworkStatus
                                             {
                                                 MaskedIpAddress = this._networkStatusProvider
                                                     .GetStatus().ExposedIpAddress
                                                     .MatchOrDefault(x => x.ToMaskedString())
                                             }
                           };
            }

            throw new InvalidOperationException($"Cannot handle this message: {message.Id}");
        }

        /// <summary>
        /// The non-generic interface call delegates to the typed Handle, so both return the same
        /// reply.
        /// </summary>
        MessageBase IMessageHandler.Handle(MessageBase message)
        {
            return this.Handle(message);
        }
    }
}
