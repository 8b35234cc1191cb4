/*
 * Accepts only the execute-script message id and forwards the message unchanged to the NCP
 * communicator, returning its Status reply.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    using Dalrotia.Oxygen.Ncp.Bridge.Api;
    using Dalrotia.Oxygen.Ncp.Commands;
    using Dalrotia.Spotlight.Service.Plugin.Ncp.Communication;

    using DryIocAttributes;

    [UsedImplicitly]
    [ExportEx(typeof(IMessageHandler))]
    internal sealed class ExecuteScriptMessageHandler : IMessageHandler
    {
        private readonly INcpCommunicator _communicator;

        public ExecuteScriptMessageHandler(INcpCommunicator communicator)
        {
            this._communicator = communicator;
        }

        public bool CanHandle(MessageBase message)
        {
            return message.Id == ExecuteScriptMessage.MessageId;
        }

        public MessageBase Handle(MessageBase message)
        {
            // Handle repeats the CanHandle check, so a caller that skips CanHandle gets an
            // ArgumentException instead of a forwarded command.
            if (!this.CanHandle(message))
            {
                throw new ArgumentException($"Unexpected message Id: {message.Id}", nameof(message));
            }

            return this._communicator.SendCommand<Status>(message);
        }
    }
}
