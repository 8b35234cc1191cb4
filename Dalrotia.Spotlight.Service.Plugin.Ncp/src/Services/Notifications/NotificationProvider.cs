/*
 * Re-raises NCP notifications from the notifier as trigger-created events and keeps at most one
 * live trigger per message id. When a new trigger arrives with an id already tracked, the older
 * trigger is cancelled before the new one is announced. Closing or cancelling a trigger drops its
 * id from the map, so a later trigger with that id cancels nothing. A trigger is logged and
 * skipped unless its name is "ncp" and it carries an "MtsMessageId" parameter.
 */
using System.Collections.Concurrent;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.Interface.Notifications;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.Notifications
{
    [ExportEx(typeof(INotificationProvider))]
    internal class NotificationProvider : BaseNotificationProvider
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<NotificationProvider>();
        /// <summary>
        /// Maps each message id to the most recent trigger raised for it.
        /// </summary>
        private readonly ConcurrentDictionary<string, Trigger> _createdTriggers = new ConcurrentDictionary<string, Trigger>();
        private readonly object _locker = new object();

        public NotificationProvider(INotifier ncpNotifier)
        {
            ncpNotifier.NotificationReceived += OnNotificationReceived;
        }

        public override void OnClosed(Trigger trigger)
        {
            RemoveLastCreatedTrigger(trigger);
            base.OnClosed(trigger);
        }

        public override void OnCancelled(Trigger trigger)
        {
            RemoveLastCreatedTrigger(trigger);
            base.OnCancelled(trigger);
        }

        private void OnNotificationReceived(object sender, TriggerEventArgs e)
        {
            ExtractMessageId(e.Trigger).Match(messageId =>
            {
                Trigger lastTrigger;
                // Holding the lock makes remove-then-add one step between concurrent
                // notifications. Without it, another handler could insert between the two calls,
                // TryAdd would fail, and the new trigger would go untracked.
                lock (_locker)
                {
                    _createdTriggers.TryRemove(messageId, out lastTrigger);
                    _createdTriggers.TryAdd(messageId, e.Trigger);
                }

                // The cancel event is raised outside the lock and always before the created event
                // for the replacement.
                if (lastTrigger != null)
                {
                    _logger.Verbose("Cancelling previously created trigger with messageId: {MessageId}", messageId);
                    RaiseTriggerCancelled(lastTrigger);
                }

                _logger.Verbose(
                    "Received NCP notification with messageId: {MessageId}; raising trigger created event",
                    messageId);
                RaiseTriggerCreated(e.Trigger);
            }, () =>
            {
                _logger.Warning("Cannot find NCP notification message id - skipping");
            });
        }

        private void RemoveLastCreatedTrigger(Trigger trigger)
        {
            ExtractMessageId(trigger).MatchSome(messageId =>
            {
                // Removes the entry for this id whichever trigger it currently holds.
                _createdTriggers.TryRemove(messageId, out _);
            });
        }

        private static Maybe<string> ExtractMessageId(Trigger trigger)
        {
            // Both rules must hold: the "MtsMessageId" parameter exists and the trigger name is
            // exactly "ncp". Otherwise the result is None.
            if (!trigger.Parameters.TryGetValue("MtsMessageId", out string messageId) ||
                trigger.Name != "ncp")
            {
                return Maybe<string>.None;
            }

            return messageId;
        }
    }
}
