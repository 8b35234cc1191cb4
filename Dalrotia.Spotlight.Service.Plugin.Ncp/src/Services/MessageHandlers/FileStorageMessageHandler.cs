/*
 * Forwards the evaluator, resources and platform-bridge requests to the NCP communicator, which
 * answers each one with an IFileStorage payload.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;

    using Dalrotia.Oxygen.Ncp.Commands;
    using Dalrotia.Oxygen.Ncp.Db;
    using Dalrotia.Spotlight.Service.Plugin.Ncp.Communication;

    using DryIocAttributes;

    [UsedImplicitly]
    [ExportEx(typeof(IMessageHandler))]
    internal sealed class FileStorageMessageHandler : IMessageHandler
    {
        /// <summary>
        /// CanHandle accepts exactly these three ids. Adding an id here routes that message through
        /// the same IFileStorage reply type.
        /// </summary>
        private static readonly Guid[] AcceptedMessageIds =
            {
                GetEvaluatorMessage.MessageId,
                GetResourcesMessage.MessageId,
                GetPlatformBridgeMessage.MessageId
            };

        private readonly INcpCommunicator _communicator;

        public FileStorageMessageHandler(INcpCommunicator communicator)
        {
            this._communicator = communicator;
        }

        public bool CanHandle(MessageBase message)
        {
            return AcceptedMessageIds.Contains(message.Id);
        }

        public MessageBase Handle(MessageBase message)
        {
            // Handle does not re-check the id and relies on CanHandle having been called first.
            return this._communicator.SendCommand<IFileStorage>(message);
        }
    }
}
