/*
 * Passes a fixed set of UI messages through to the NCP service without inspecting them and returns
 * the communicator's reply as it is.
 */
using System;
using System.Linq;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Communication;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers
{

    /// <summary>
    ///     Handling messages from external(UI) and just forwarding them to internal (NCP) without any result
    /// </summary>
    [ExportEx(typeof(IMessageHandler))]
    internal sealed class VoidForwardingMessageHandler : IMessageHandler
    {
        private readonly INcpCommunicator _communicator;

        /// <summary>
        /// CanHandle tests membership in this array by message id; routing another message type
        /// here means adding its MessageId to the list.
        /// </summary>
        private static readonly Guid[] AcceptedMessageIds =
            {
                DownloadMessage.MessageId,
                NcpServerCallMessage.MessageId,
                SaveMessage.MessageId,
                StatReporterMessage.MessageId,
                UpdateLocalStateMessage.MessageId,
                ExecuteTaskMessage.MessageId,
                ExecuteImmediatelyCommand.MessageId
        };

        public VoidForwardingMessageHandler(INcpCommunicator communicator)
        {
            _communicator = communicator;
        }

        public bool CanHandle(MessageBase message)
        {
            return AcceptedMessageIds.Contains(message.Id);
        }

        public MessageBase Handle(MessageBase message)
        {
            // Handle does not recheck the id, so it forwards any message given to it; callers rely
            // on CanHandle having accepted it first.
            return _communicator.SendCommand<Nil>(message);
        }
    }
}
