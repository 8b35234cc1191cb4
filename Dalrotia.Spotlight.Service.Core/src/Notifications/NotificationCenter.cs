/*
 * Connects notification providers, a scheduler, action and shown handlers, and telemetry around
 * in-product messages. A provider's Created event maps the trigger to that provider and queues a
 * new message with the scheduler. The scheduler's Ready callback then adds the message to the
 * current list, notifies the provider and raises Updated. Skipped, Suppressed, UI close and UI
 * cancel each drop the trigger mapping and the matching messages, and some of them tell the
 * provider. The trigger map and the message list are shared by all these callbacks and are only
 * touched under one lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Notifications;
using Dalrotia.Spotlight.Service.Core.Services.Licensing.Expiration;
using Dalrotia.Spotlight.Service.Core.Telemetry;
using Dalrotia.Spotlight.Service.Plugin.Interface.Notifications;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    [ExportEx(typeof(INotificationCenter))]
    [ExportEx(typeof(IManagedService))]
    public class NotificationCenter : INotificationCenter, IManagedService
    {
        /// <summary>
        /// Copied into arrays once at construction, so handlers registered later are not seen.
        /// </summary>
        private readonly INotificationActionHandler[] _actionHandlers;
        private readonly INotificationShownHandler[] _shownHandlers;
        private readonly IScheduler _scheduler;
        private readonly ITriggerContributor _triggerContributor;
        private readonly IEventTracker _eventTracker;

        /// <summary>
        /// A trigger has an entry from the provider's Created event until it is closed, cancelled,
        /// skipped or suppressed. Later lookups use this entry to find which provider to call back.
        /// </summary>
        private readonly Dictionary<Trigger, INotificationProvider> _triggerToProvider =
            new Dictionary<Trigger, INotificationProvider>();

        /// <summary>
        /// Holds only messages the scheduler has reported Ready that have not yet been removed.
        /// </summary>
        private readonly List<InProductMessage> _currentMessages = new List<InProductMessage>();
        private readonly object _lockObj = new object();
        private readonly ILogger _logger = LoggerFactory.GetLogger<NotificationCenter>();

        public event EventHandler<NotificationUpdateEventArgs> Updated;
        public event EventHandler Canceled;

        public NotificationCenter(
            IEnumerable<INotificationProvider> notificationProviders,
            IEnumerable<INotificationActionHandler> actionHandlers,
            IEnumerable<INotificationShownHandler> shownHandlers,
            IScheduler scheduler,
            ITriggerContributor triggerContributor,
            IEventTracker eventTracker)
        {
            _actionHandlers = actionHandlers.ToArray();
            _shownHandlers = shownHandlers.ToArray();
            _scheduler = scheduler;
            _triggerContributor = triggerContributor;
            _eventTracker = eventTracker;
            // Both subscriptions happen in the constructor, so providers and the scheduler can
            // call back as soon as construction ends.
            RegisterProviders(notificationProviders);
            RegisterScheduler();
        }

        public void HandleClosed(InProductMessage message, CloseReason reason)
        {
            _logger.Information("Message closed {Message}, {Reason}", message, reason);

            // RemoveMessage returns null when the trigger is no longer mapped, for example after a
            // skip. In that case no provider is told, but the scheduler is still told the message
            // was shown.
            RemoveMessage(message)?.OnClosed(message.Trigger);
            _scheduler.RemoveShown(message);

            // Telemetry is recorded only for close reasons that the converter maps to a command.
            // Other reasons produce no click event.
            TrackClosedEvent(message, reason);
        }

        public void HandleCancelled(InProductMessage message)
        {
            _logger.Information("Message cancelled: {Message}", message);
            RemoveMessage(message)?.OnCancelled(message.Trigger);
            _scheduler.RemoveCancelled(message);
        }

        public void Execute(InProductMessage message, NotificationAction action)
        {
            // Every handler whose CanHandle returns true runs, so an action may reach none, one or
            // several handlers. The click is tracked either way.
            _actionHandlers
                .Where(handler => handler.CanHandle(message.Trigger, action))
                .ForEach(handler => handler.Handle(message.Trigger, action));

            _eventTracker.InProductMessageClicked(message, action.Command);
        }

        public void HandleShown(InProductMessage message, bool suppressTelemetry)
        {
            // The suppressTelemetry flag is passed through unchanged, and each handler decides
            // what to skip.
            foreach (var shownHandler in _shownHandlers)
            {
                shownHandler.Handle(message, suppressTelemetry);
            }
        }

        public IEnumerable<InProductMessage> GetInProductMessages()
        {
            lock (_lockObj)
            {
                // Returns a copy taken under the lock, so callers can enumerate it while callbacks
                // keep changing the list.
                return _currentMessages.ToList().AsReadOnly();
            }
        }

        private void RegisterScheduler()
        {
            _scheduler.Ready += OnReady;

            _scheduler.Skipped += OnSkipped;
            _scheduler.Suppressed += OnSuppressed;
        }

        private void RegisterProviders(IEnumerable<INotificationProvider> notificationProviders)
        {
            foreach (var notificationProvider in notificationProviders)
            {
                notificationProvider.Created += OnCreated;
                notificationProvider.Canceled += OnCanceled;
            }
        }

        private void TrackClosedEvent(InProductMessage message, CloseReason reason)
        {
            CloseReasonToCommandConverter.Convert(reason)
                .MatchSome(
                    command =>
                    {
                        _eventTracker.InProductMessageClicked(message, command);
                    });
        }

        private void OnCanceled(object sender, TriggerEventArgs arguments)
        {
            // Here the provider itself cancelled the trigger, so unlike HandleCancelled it is not
            // called back.
            _logger.Information("Cancel trigger {Trigger}", arguments.Trigger);

            lock (_lockObj)
            {
                _triggerToProvider.Remove(arguments.Trigger);

                // Removes every current message with this trigger, not just the first one.
                _currentMessages.RemoveAll(message => message.Trigger.Equals(arguments.Trigger));
            }

            // The scheduler gets a new message built from the trigger, not an instance taken from
            // the list.
            _scheduler.RemoveCancelled(new InProductMessage(arguments.Trigger));
            Canceled?.Invoke(this, EventArgs.Empty);
        }

        private void OnCreated(object sender, TriggerEventArgs arguments)
        {
            // Created events from a sender that is not a provider are ignored, since there would
            // be no provider to map the trigger to.
            if (!(sender is INotificationProvider notificationProvider))
            {
                return;
            }

            _logger.Information("Schedule trigger {Trigger}", arguments.Trigger);

            lock (_lockObj)
            {
                // Dictionary.Add throws ArgumentException if the same trigger is created twice
                // without being removed in between.
                _triggerToProvider.Add(arguments.Trigger, notificationProvider);
            }

            // Added outside the lock; the scheduler later answers with Ready, Skipped or
            // Suppressed for this message.
            _scheduler.Add(new InProductMessage(arguments.Trigger));
        }

        private void OnReady(object sender, InProductMessageEventArgs e)
        {
            var message = e.Message;
            var trigger = message.Trigger;
            _triggerContributor.Contribute(trigger);

            lock (_lockObj)
            {
                // The provider may already have been unmapped. The message is still added to the
                // list in that case.
                if (_triggerToProvider.TryGetValue(trigger, out var notificationProvider))
                {
                    notificationProvider.OnReady(trigger);
                }

                _currentMessages.Add(message);
            }

            Updated?.Invoke(this, NotificationUpdateEventArgs.Added(message.ContentSource));
            _logger.Information("Message delivered {Message}", message);

            _eventTracker.InProductMessageReady(message);
        }

        private void OnSkipped(object sender, SkipInProductMessageEventArgs e)
        {
            _logger.Information("Skip message {Message} with reason: {SkipReason}", e.Message, e.SkipReason);
            var notify = false;

            lock (_lockObj)
            {
                // The && means RemoveAll runs only when the trigger is still mapped. A message
                // skipped before it ever became Ready is mapped but not yet in the list, so
                // RemoveAll returns 0 and no Updated is raised.
                if (_triggerToProvider.TryGetValue(e.Message.Trigger, out var notificationProvider) &&
                    _currentMessages.RemoveAll(message => message.Trigger.Equals(e.Message.Trigger)) > 0)
                {
                    notify = true;
                }

                // The mapping is dropped whether or not anything was removed.
                _triggerToProvider.Remove(e.Message.Trigger);
            }

            if (notify)
            {
                Updated?.Invoke(this, NotificationUpdateEventArgs.Skipped);
            }

            // Skips with reason NotSupported are logged but not sent to telemetry.
            if (e.SkipReason != SkipReason.NotSupported)
            {
                _eventTracker.InProductMessageSkipped(e.Message, e.SkipReason);
            }
        }

        private void OnSuppressed(object sender, InProductMessageEventArgs arguments)
        {
            _logger.Information("Suppressed message {Message} due to critical message.", arguments.Message);

            INotificationProvider notificationProvider;

            lock (_lockObj)
            {
                _triggerToProvider.TryGetValue(arguments.Message.Trigger, out notificationProvider);
                _triggerToProvider.Remove(arguments.Message.Trigger);
                // List.Remove uses equality and removes only the first match. Suppression raises
                // no Updated event.
                _currentMessages.Remove(arguments.Message);
            }

            // The provider is called after the lock is released.
            notificationProvider?.OnCancelled(arguments.Message.Trigger);
            _eventTracker.InProductMessageSuppressed(arguments.Message);
        }

        private INotificationProvider RemoveMessage(InProductMessage message)
        {
            INotificationProvider notificationProvider;

            lock (_lockObj)
            {
                _triggerToProvider.TryGetValue(message.Trigger, out notificationProvider);
                _triggerToProvider.Remove(message.Trigger);
                _currentMessages.Remove(message);
            }

            // Removed is raised even when the message was neither mapped nor listed.
            Updated?.Invoke(this, NotificationUpdateEventArgs.Removed);
            return notificationProvider;
        }
    }
}
