/*
 * Handles display-notification messages by building a display context, letting filters veto
 * display, opening or updating a session for the message, then offering it to each notification
 * handler in order until one takes it. The context provider, filters, handlers and post-processors
 * are all injected. The session is created only after no filter has vetoed the message.
 * Post-processors run only when some handler claimed the message. The reply's Result reports
 * whether the message was handled successfully.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers
{
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;

    using Dalrotia.Oxygen.Ncp.Commands;
    using Dalrotia.Spotlight.Common.Interface.Extensions;
    using Dalrotia.Spotlight.Common.Interface.Ncp;
    using Dalrotia.Spotlight.Common.Utils.Logging;
    using Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.DisplayNotification;
    using Dalrotia.Spotlight.Service.Plugin.Ncp.Telemetry;

    using DryIocAttributes;

    using Serilog;

    using IContextProvider = Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.DisplayNotification.IContextProvider;

    [UsedImplicitly]
    [ExportEx(typeof(IMessageHandler))]
    internal sealed class DisplayNotificationMessageHandler : IMessageHandler
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<DisplayNotificationMessageHandler>();

        private readonly IMessageSessionHost _sessionHost;
        private readonly IDisplayNotificationHandler[] _handlers;
        private readonly IFilter[] _filters;
        private readonly IPostProcessor[] _postProcessors;
        private readonly IContextProvider _contextProvider;

        public DisplayNotificationMessageHandler(
            IMessageSessionHost sessionHost,
            IContextProvider contextProvider,
            IFilter[] filters,
            IDisplayNotificationHandler[] handlers,
            IPostProcessor[] postProcessors)
        {
            this._sessionHost = sessionHost;
            this._contextProvider = contextProvider;
            this._filters = filters;
            this._handlers = handlers;
            this._postProcessors = postProcessors;
        }

        public bool CanHandle(MessageBase message)
        {
            // Both the Id and the runtime type are checked, so Handle's direct cast cannot fail
            // for a message that passed CanHandle.
            return message.Id == DisplayNotificationMessage.MessageId
                   && message is DisplayNotificationMessage;
        }

        public MessageBase Handle(MessageBase message)
        {
            var notificationMessage = (DisplayNotificationMessage)message;
            var messageId = notificationMessage.MtsMessageID;

            var displayContext = this._contextProvider.GetDisplayContext(notificationMessage);

            // Any stops at the first filter that votes to skip, so later filters are not
            // consulted. A skipped message gets Result false, and no session is created for it.
            var shouldBeSkipped = this._filters
                .Any(f => f.ShouldBeSkipped(notificationMessage, displayContext));
            if (shouldBeSkipped)
            {
                return new MessageBase<Nil> { Result = false };
            }

            // The session is keyed by the message's MtsMessageID. Every handler below receives the
            // same session id.
            var sessionId = this._sessionHost.CreateOrUpdateSession(messageId, displayContext);

            // Select is lazy, so handlers are invoked one by one and FirstOrDefault stops at the
            // first result other than NotHandled. For example, with handlers A, B and C, where A
            // returns NotHandled and B handles the message, C is never called.
            var result = this._handlers
                .Select(h => h.TryHandle(notificationMessage, displayContext, sessionId))
                .FirstOrDefault(r => r != HandleResult.NotHandled);

            // Any claimed outcome reaches the post-processors, including one that is not
            // HandledSuccessfully. The reply below still reports false for such an outcome.
            if (result != HandleResult.NotHandled)
            {
                this._postProcessors
                    .ForEach(p => p.ProcessHandledMessage(notificationMessage));
            }
            else
            {
                this._logger.Warning(
                    "No handler found for message {Message} (context: {DisplayContext})",
                    notificationMessage,
                    displayContext);
            }

            return new MessageBase<Nil> { Result = result == HandleResult.HandledSuccessfully };
        }
    }
}
