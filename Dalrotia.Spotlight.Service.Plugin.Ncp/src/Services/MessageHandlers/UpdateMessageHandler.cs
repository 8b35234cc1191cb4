/*
 * Forwards update messages to the NCP service unchanged and returns the reply the communicator
 * gives back. CanHandle and Handle test the same message id, so Handle throws only when called for
 * a message the handler would have declined.
 */
using System;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Communication;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers
{
    /// <summary>
    ///     Handling the update message from UI and forwarding it to NCP.
    /// </summary>
    [ExportEx(typeof(IMessageHandler))]
    internal sealed class UpdateMessageHandler : IMessageHandler
    {
        private readonly INcpCommunicator _communicator;
        private readonly ILogger _logger = LoggerFactory.GetLogger<UpdateMessageHandler>();

        public UpdateMessageHandler(INcpCommunicator communicator)
        {
            _communicator = communicator;
        }

        public bool CanHandle(MessageBase message)
        {
            return message.Id == UpdateMessage.MessageId;
        }

        public MessageBase Handle(MessageBase message)
        {
            if (message.Id == UpdateMessage.MessageId)
            {
                // The same message object is sent on, so its name and fields reach the NCP service
                // exactly as they arrived.
                return ForwardMessageToNcp<Nil>(message);
            }

            // The exception names the unexpected id to make a misrouted message visible in logs.
            throw new ArgumentException($"Unexpected message Id: {message.Id}", nameof(message));
        }

        private MessageBase<T> ForwardMessageToNcp<T>(MessageBase message)
        {
            _logger.Debug("Forwarding message {MessageName} to NCP Service", message.Name);

            return _communicator.SendCommand<T>(message);
        }
    }
}
