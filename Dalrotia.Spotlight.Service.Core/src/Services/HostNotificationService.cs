/*
 * Passes in-product message actions from clients to the notification center and sends its changes
 * back to clients. The Handle methods and ExecuteAction forward the message data through
 * InvokeSafely. That helper logs any exception as a warning and swallows it, so the caller never
 * sees a failure. Both Updated and Canceled from the center reach clients as one "Updated" event.
 * GetInProductMessages returns every active message, and logs a fatal entry when there is more
 * than one.
 */
using System;
using System.Linq;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Core.Notifications;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.Services
{
    [ExportEx(typeof(INotificationServiceHost))]
    public class HostNotificationService : HostBaseService, INotificationServiceHost
    {
        private readonly INotificationCenter _notificationCenter;
        private readonly ILogger _logger = LoggerFactory.GetLogger<HostNotificationService>(Component.ServiceHost);

        protected override Type ClientServiceType => typeof(INotificationServiceClient);

        public HostNotificationService(IHostCommunicationService host, INotificationCenter notificationCenter)
            : base(host)
        {
            _notificationCenter = notificationCenter;
            // Both center events share one handler, so clients cannot tell an update from a
            // cancellation.
            _notificationCenter.Updated += OnNotificationCenterEvent;
            _notificationCenter.Canceled += OnNotificationCenterEvent;
        }

        public event EventHandler<EventArgs> Updated;

        public void HandleClosed(InProductMessageClosedArgs args)
        {
            InvokeSafely(() => _notificationCenter.HandleClosed(args.Message, args.CloseReason), nameof(HandleClosed));
        }

        public void HandleCancelled(InProductMessageArgs args)
        {
            InvokeSafely(() => _notificationCenter.HandleCancelled(args.Message), nameof(HandleCancelled));
        }

        public void HandleShown(InProductMessageShownArgs args)
        {
            InvokeSafely(() => _notificationCenter.HandleShown(args.Message, args.SuppressTelemetry), nameof(HandleShown));
        }

        public void ExecuteAction(ExecuteActionArgs args)
        {
            // The name logged on failure is "Execute", after the center's method, not
            // "ExecuteAction".
            InvokeSafely(() => _notificationCenter.Execute(args.Message, args.NotificationAction), "Execute");
        }

        public GetInProductMessagesResponse GetInProductMessages()
        {
            // The messages are read into an array once, so the count that is checked and the
            // messages that are returned come from the same snapshot.
            var messages = _notificationCenter.GetInProductMessages().ToArray();
            if (messages.Length > 1)
            {
                // The fatal entry does not stop the response. For example, with two active
                // messages the count 2 is logged, and the response still reports success and
                // carries both messages.
                _logger.Fatal("There is more than one ({MessageCount}) active IPM. This is currently not supported by the Messaging application.", messages.Length);
            }

            return new GetInProductMessagesResponse
            {
                Response = Common.Interface.Response.EResponse.RESPONSE_SUCCESS,
                InProductMessages = messages
            };
        }

        private void InvokeSafely(Action action, string method)
        {
            try
            {
                action.Invoke();
            }
            catch (Exception ex)
            {
                // Only the exception message goes into the log, not the exception object or its
                // stack trace.
                _logger.Warning("{Method} call failed in notification center : {Message}", method, ex.Message);
            }
        }

        private void OnNotificationCenterEvent(object sender, EventArgs args)
        {
            // The center's event arguments are dropped, and clients get empty arguments.
            SendEventWithArgs("Updated", EventArgs.Empty);
        }
    }
}
