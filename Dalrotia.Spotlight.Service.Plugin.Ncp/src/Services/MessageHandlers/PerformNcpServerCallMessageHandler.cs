/*
 * Forwards the NCP server-call request to the NCP communicator and returns its
 * PerformNcpServerCallResponse reply. The typed and untyped Handle entry points share one
 * implementation.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    using Dalrotia.Oxygen.Ncp.Commands;
    using Dalrotia.Spotlight.Service.Plugin.Ncp.Communication;

    using DryIocAttributes;

    [UsedImplicitly]
    [ExportEx(typeof(IMessageHandler))]
    internal sealed class PerformNcpServerCallMessageHandler : IMessageHandler, IMessageHandler<PerformNcpServerCallResponse>
    {
        private readonly INcpCommunicator _communicator;

        public PerformNcpServerCallMessageHandler(INcpCommunicator communicator)
        {
            this._communicator = communicator;
        }

        public bool CanHandle(MessageBase message)
        {
            return message.Id == PerformNcpServerCallMessage.MessageId;
        }

        /// <summary>
        /// The non-generic call delegates here, so the id check below applies to both entry points.
        /// </summary>
        MessageBase IMessageHandler.Handle(MessageBase message)
        {
            return this.Handle(message);
        }

        public MessageBase<PerformNcpServerCallResponse> Handle(MessageBase message)
        {
            // The exception message includes both the id and the name of the rejected message.
            if (message.Id != PerformNcpServerCallMessage.MessageId)
            {
                throw new ArgumentException($"Unexpected message {message.Id} {message.Name}", nameof(message));
            }

            // The message is passed through unchanged. The communicator reads the reply with a
            // PerformNcpServerCallResponse payload.
            return this._communicator.SendCommand<PerformNcpServerCallResponse>(message);
        }
    }
}
