/*
 * Forwards the MC record extension request to the NCP service and returns the reply with an
 * MCRecordExtension payload, logging each forward at debug level.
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
    internal sealed class GetMCExtensionMessageHandler : IMessageHandler
    {
        private readonly INcpCommunicator _communicator;
        private readonly ILogger _logger = LoggerFactory.GetLogger<GetMCExtensionMessageHandler>();

        public GetMCExtensionMessageHandler(INcpCommunicator communicator)
        {
            this._communicator = communicator;
        }

        public bool CanHandle(MessageBase message)
        {
            return message.Id == GetMCRecordExtensionMessage.MessageId;
        }

        public MessageBase Handle(MessageBase message)
        {
            // Calling Handle without a prior CanHandle check throws instead of sending an
            // unrelated message to NCP.
            if (!this.CanHandle(message))
            {
                throw new ArgumentException($"Unexpected message Id: {message.Id}", nameof(message));
            }

            return this.ForwardMessageToNcp<MCRecordExtension>(message);
        }

        /// <summary>
        /// Keeps the typed MessageBase&lt;T&gt; reply from the communicator. Handle widens it to
        /// MessageBase.
        /// </summary>
        private MessageBase<T> ForwardMessageToNcp<T>(MessageBase message)
        {
            this._logger.Debug("Forwarding message {MessageName} to NCP Service", message.Name);

            return this._communicator.SendCommand<T>(message);
        }
    }
}
