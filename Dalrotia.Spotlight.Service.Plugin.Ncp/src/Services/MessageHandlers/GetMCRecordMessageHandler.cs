/*
 * Forwards the MC record request to the NCP service and returns the reply with an MCRecordData
 * payload, logging each forward at debug level.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers
{
    using System;
    using System.Diagnostics.CodeAnalysis;

    using Dalrotia.Oxygen.Ncp.Commands;
    using Dalrotia.Oxygen.Ncp.Db;
    using Dalrotia.Spotlight.Common.Utils.Logging;
    using Dalrotia.Spotlight.Service.Plugin.Ncp.Communication;

    using DryIocAttributes;

    using Serilog;

    [UsedImplicitly]
    [ExportEx(typeof(IMessageHandler))]
    internal sealed class GetMCRecordMessageHandler : IMessageHandler
    {
        private readonly INcpCommunicator _communicator;
        private readonly ILogger _logger = LoggerFactory.GetLogger<GetMCRecordMessageHandler>();

        public GetMCRecordMessageHandler(INcpCommunicator communicator)
        {
            this._communicator = communicator;
        }

        public bool CanHandle(MessageBase message)
        {
            return message.Id == GetMCRecordMessage.MessageId;
        }

        public MessageBase Handle(MessageBase message)
        {
            // Handle repeats the id test from CanHandle. Any other id falls through to the
            // ArgumentException below.
            if (message.Id == GetMCRecordMessage.MessageId)
            {
                return this.ForwardMessageToNcp<MCRecordData>(message);
            }

            throw new ArgumentException($"Unexpected message Id: {message.Id}", nameof(message));
        }

        /// <summary>
        /// Sends the message as is and returns the communicator's typed reply.
        /// </summary>
        private MessageBase<T> ForwardMessageToNcp<T>(MessageBase message)
        {
            this._logger.Debug("Forwarding message {MessageName} to NCP Service", message.Name);

            return this._communicator.SendCommand<T>(message);
        }
    }
}
