/*
 * Hosts a named pipe server through which a client sends VPN notifications and receives user
 * actions. Initialize must run first: it opens the pipe and routes "notification/show" to
 * ShowNotification. That method turns each notification into a VPN-source trigger, raises
 * NotificationReceived and keeps the raw JSON by trigger id. PerformAction later reads that stored
 * JSON to tag an action message with its UniqueId and hands it to the callback subscribed for
 * "action"; OnClosed drops the stored entry.
 */
using System;
using System.Collections.Concurrent;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Service.Plugin.Vpn.Common;
using DryIocAttributes;
using Newtonsoft.Json.Linq;
using Serilog;
using Dalrotia.Win.Messaging;

namespace Dalrotia.Spotlight.Service.Plugin.Vpn
{
    [ExportEx(typeof(IVpnNotifier))]
    public class Notifier : IService, IVpnNotifier
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<Notifier>(Component.Vpn);

        //Destinator for subscribed messages
        private readonly ConcurrentDictionary<string, Action<Message>> _subscriptions = new ConcurrentDictionary<string, Action<Message>>();

        /// <summary>
        /// Raw notification JSON keyed by trigger id; entries are added by ShowNotification and
        /// removed by OnClosed.
        /// </summary>
        private readonly ConcurrentDictionary<string, JObject> _notifications = new ConcurrentDictionary<string, JObject>();

        private PipeCommunicatorServer _server;

        private Router _router;

        public static string SpotlightNotifierPipeName { get { return "2CA0C806-3838-4E3B-95D6-03FB1853436B"; } }

        /// <summary>
        /// Event raised when a notification is received
        /// </summary>
        public event EventHandler<TriggerEventArgs> NotificationReceived;

        public void Initialize()
        {
            // The current process identity gets full control and any authenticated user may read
            // and write, so clients running as other signed-in users can connect.
            var security = new PipeSecurity();
            security.AddAccessRule(
                new PipeAccessRule(
                    WindowsIdentity.GetCurrent().User,
                    PipeAccessRights.FullControl,
                    AccessControlType.Allow));
            security.AddAccessRule(
                new PipeAccessRule(
                    new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, null),
                    PipeAccessRights.ReadWrite,
                    AccessControlType.Allow));

            _server = new PipeCommunicatorServer(SpotlightNotifierPipeName, security);
            _server.Start();

            // AddAllRoutes registers this object's [Routing]-attributed methods, which is how
            // "notification/show" reaches ShowNotification.
            var service = new ReflectionService(this);
            _router = new Router(new Multiplexer(_server));

            _router.AddAllRoutes(service);
            _router.AddRoute("action", this);
        }

        [Routing("notification/show")]
        public void ShowNotification(JObject notificationObject)
        {
            var notification = notificationObject.ToObject<Notification>();

            // A notification without a trigger name cannot be mapped to a trigger, so it is logged
            // by id and dropped without raising the event.
            if (string.IsNullOrWhiteSpace(notification.TriggerName))
            {
                _logger.Information("Not showing notification with Id: {NotificationId}", notification.Id);
                return;
            }

            var trigger = Trigger.Create(notification.TriggerName, VpnTriggerSource.Value);

            // Subscribers run synchronously inside Invoke, before the JSON is stored below.
            NotificationReceived?.Invoke(this, new TriggerEventArgs(trigger));

            // Stored under the generated trigger id, which is the id later passed to PerformAction
            // and OnClosed.
            _notifications[trigger.Id] = notificationObject;
        }

        /// <summary>
        /// Called by client interface when the user closes the pop-up notification
        /// </summary>
        /// <param name="spotlightNotificationId">The id of the notification that has been closed</param>
        public void OnClosed(string spotlightNotificationId)
        {
            if (!_notifications.ContainsKey(spotlightNotificationId))
            {
                return;
            }

            _notifications.TryRemove(spotlightNotificationId, out _);
        }

        public void PerformAction(string spotlightNotificationId, string actionId, string actionParam = null)
        {
            const string messageCommand = "action";

            // Nothing is sent unless a client has subscribed a non-null callback for "action".
            if (_subscriptions.TryGetValue(messageCommand, out var callback) && callback != null)
            {
                var message = Message.CreateNotification(messageCommand);

                // RequestId is null when the id has no stored notification, for example after
                // OnClosed removed it; the message is still sent.
                message.Params = new JObject
                {
                    ["RequestId"] = GetNotification(spotlightNotificationId)?["UniqueId"],
                    ["ActionId"] = actionId,
                    ["ActionParam"] = actionParam
                };

                callback(message);
            }
        }

        public void Request(Message message, Action<Message> onResponse, Action<Message> onError)
        {
        }

        //Subscribe to messages from the client
        public void Subscribe(string messageCommand, Action<Message> onMessage)
        {
            // One callback per command: subscribing again replaces the previous one.
            _subscriptions[messageCommand] = onMessage;
        }

        //Unsubscribe to messages from the client
        public void Unsubscribe(string messageCommand, Action<Message> onMessage)
        {
            if (!_subscriptions.ContainsKey(messageCommand))
            {
                return;
            }

            // Removes whatever callback is registered for the command, whichever onMessage is
            // passed in.
            _subscriptions[messageCommand] = null;
            _subscriptions.TryRemove(messageCommand, out _);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        internal JObject GetNotification(string spotlightNotificationId)
        {
            // Returns null for unknown ids instead of throwing.
            if (!_notifications.ContainsKey(spotlightNotificationId))
            {
                return null;
            }

            return _notifications[spotlightNotificationId];
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // _server is null if Initialize never ran, hence the null check.
                _server?.Dispose();
            }
        }
    }
}
