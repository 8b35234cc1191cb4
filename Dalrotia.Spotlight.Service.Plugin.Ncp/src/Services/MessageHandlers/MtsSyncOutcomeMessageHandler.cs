/*
 * Fans one MTS sync outcome message out to every registered outcome handler in collection order
 * and always replies with success.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;

    using Dalrotia.Common.Guards;
    using Dalrotia.Oxygen.Ncp.Commands;
    using Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.MtsSync;

    using DryIocAttributes;

    [UsedImplicitly]
    [ExportEx(typeof(IMessageHandler))]
    internal sealed class MtsSyncOutcomeMessageHandler : IMessageHandler
    {
        private readonly IReadOnlyCollection<IMtsSyncOutcomeMessageHandler> _handlers;

        public MtsSyncOutcomeMessageHandler(IReadOnlyCollection<IMtsSyncOutcomeMessageHandler> handlers)
        {
            this._handlers = handlers;
        }

        public bool CanHandle(MessageBase message)
        {
            // Checking the runtime type as well as the Id keeps the Guard below from failing for
            // messages that passed CanHandle.
            return message.Id == MtsSyncOutcomeMessage.MessageId && (message is MtsSyncOutcomeMessage);
        }

        public MessageBase Handle(MessageBase message)
        {
            // Guard.IsOfType returns the message typed as MtsSyncOutcomeMessage.
            var outcomeMessage = Guard.IsOfType<MtsSyncOutcomeMessage>(message, nameof(message));

            // Handlers run one after another with the same message. An exception from one stops
            // the loop, and the later handlers are skipped.
            foreach (var handler in this._handlers)
            {
                handler.Handle(outcomeMessage);
            }

            // Result is true whenever the loop finishes, including when the handler collection is
            // empty.
            return new MessageBase<Nil> { Result = true };
        }
    }
}
