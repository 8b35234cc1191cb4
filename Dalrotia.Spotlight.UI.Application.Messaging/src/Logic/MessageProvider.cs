/*
 * Supplies the current set of in-product messages, taking them from the command line on the first
 * call and otherwise asking the notification service. GetMessages passes both sources to
 * FirstSomeOrNone, command line first, so the service path is reached once the command-line source
 * has been used up or held nothing.
 */
using System;
using System.Linq;
using System.Threading;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.UI.Application.Messaging.CommandLine;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.UI.Application.Messaging.Logic
{
    [ExportEx(typeof(Interfaces.IMessageProvider))]
    public class MessageProvider : Interfaces.IMessageProvider
    {
        private readonly INotificationServiceClient _notificationServiceClient;
        private readonly ICommandLineArgs _commandLineArgs;
        /// <summary>
        /// 0 until the command-line messages have been read, then 1; only the first caller to flip
        /// it gets them.
        /// </summary>
        private int _areCommandLineMessagesProcessed;
        private readonly ILogger _logger = LoggerFactory.GetLogger<MessageProvider>();

        public MessageProvider(INotificationServiceClient notificationServiceClient, ICommandLineArgs commandLineArgs)
        {
            _notificationServiceClient = notificationServiceClient;
            _commandLineArgs = commandLineArgs;
        }

        public Maybe<MessageCollection> GetMessages()
        {
            return MaybeExtensions.FirstSomeOrNone(
                GetMessagesFromCommandLine,
                GetMessagesFromService);
        }

        private Maybe<MessageCollection> GetMessagesFromCommandLine()
        {
            // The atomic swap makes the command-line messages a one-time source even if
            // GetMessages is called from several threads at once; every later call returns None.
            if (Interlocked.CompareExchange(ref _areCommandLineMessagesProcessed, 1, 0) == 0)
            {
                var messages = _commandLineArgs.Messages;
                return messages.Select(m => new MessageCollection(m));
            }

            return Maybe<MessageCollection>.None;
        }

        private Maybe<MessageCollection> GetMessagesFromService()
        {
            var response = _notificationServiceClient.GetInProductMessages();

            // The property pattern also rejects a null response, which then reaches the warning
            // below with a null status.
            if (response is {Response: EResponse.Ok})
            {
                // An Ok response without a message list still yields an empty collection rather
                // than None, so the caller treats it as "no messages now" and closes any active
                // ones.
                return new MessageCollection(response.InProductMessages ?? Array.Empty<InProductMessage>());
            }

            _logger.Warning("Failed to get any messages. Response: {Response}.", response?.Response);
            return Maybe<MessageCollection>.None;
        }
    }
}
