/*
 * Forwards the two list requests to the NCP service. The reply payload type depends on the message
 * id: a list of MCRecordData for GetMessageList, and a MessageList for GetMtsMessages. Each
 * forward is logged at debug level.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;

    using Dalrotia.Oxygen.MtsClient.Model;
    using Dalrotia.Oxygen.Ncp.Commands;
    using Dalrotia.Oxygen.Ncp.Db;
    using Dalrotia.Spotlight.Common.Utils.Logging;
    using Dalrotia.Spotlight.Service.Plugin.Ncp.Communication;

    using DryIocAttributes;

    using Serilog;

    [UsedImplicitly]
    [ExportEx(typeof(IMessageHandler))]
    internal sealed class GetListsMessageHandler : IMessageHandler
    {
        /// <summary>
        /// CanHandle accepts exactly these ids. Handle branches on the same two ids, so a new id
        /// needs both an entry here and a branch below.
        /// </summary>
        private static readonly Guid[] AcceptedMessageIds =
            {
                GetMessageList.MessageId,
                GetMtsMessages.MessageId
            };

        private readonly INcpCommunicator _communicator;
        private readonly ILogger _logger = LoggerFactory.GetLogger<GetListsMessageHandler>();

        public GetListsMessageHandler(INcpCommunicator communicator)
        {
            this._communicator = communicator;
        }

        public bool CanHandle(MessageBase message)
        {
            return AcceptedMessageIds.Contains(message.Id);
        }

        public MessageBase Handle(MessageBase message)
        {
            // The id decides the generic type that SendCommand uses to read the reply. Swapping
            // the branches would make the reply be read as the wrong payload type.
            if (message.Id == GetMessageList.MessageId)
            {
                return this.ForwardMessageToNcp<List<MCRecordData>>(message);
            }
            else if (message.Id == GetMtsMessages.MessageId)
            {
                return this.ForwardMessageToNcp<MessageList>(message);
            }

            // Reached only for ids that CanHandle rejects.
            throw new ArgumentException($"Unexpected message Id: {message.Id}", nameof(message));
        }

        /// <summary>
        /// Returns the communicator's reply typed as the base MessageBase, since the two branches
        /// have different payload types.
        /// </summary>
        private MessageBase ForwardMessageToNcp<T>(MessageBase message)
        {
            this._logger.Debug("Forwarding message {MessageName} to NCP Service", message.Name);

            return this._communicator.SendCommand<T>(message);
        }
    }
}
