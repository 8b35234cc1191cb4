/*
 * Handles display notifications whose context is Alert by turning each one into an "ncp" trigger
 * and raising NotificationReceived with it. The trigger parameters are the message's base
 * telemetry properties plus the session id and the display context name. Event-based messages that
 * carry an event name also add that name.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Oxygen.Ncp;
using Dalrotia.Spotlight.Common.Interface.Ncp;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Services.Notifications;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Telemetry;
using DryIocAttributes;
using Serilog.Events;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.DisplayNotification
{
    [ExportEx(typeof(IDisplayNotificationHandler), IfAlreadyExported.AppendNotKeyed)]
    [ExportEx(typeof(INotifier), IfAlreadyExported.AppendNotKeyed)]
    internal class AlertHandler : IDisplayNotificationHandler, INotifier
    {
        private readonly INcpTelemetryPropertyProvider _telemetryPropertyProvider;

        public AlertHandler(INcpTelemetryPropertyProvider telemetryPropertyProvider)
        {
            _telemetryPropertyProvider = telemetryPropertyProvider;
        }

        public event System.EventHandler<TriggerEventArgs> NotificationReceived;

        public HandleResult TryHandle(Oxygen.Ncp.Commands.DisplayNotificationMessage message, DisplayContext displayContext, SessionId sessionId)
        {
            // Other contexts return Unhandled so that another IDisplayNotificationHandler can take
            // the message.
            if (displayContext != DisplayContext.Alert)
            {
                return HandleResult.Unhandled;
            }

            var properties = _telemetryPropertyProvider.GetBaseProperties(message.MtsMessageID)
                                                       .Concat(new Dictionary<string, string>
                                                               {
                                                                   { "Id", sessionId.Id },
                                                                   { "Type", displayContext.ToString() }
                                                               });

            // ToDictionary and the Add below both throw on a duplicate key, so the base properties
            // must not already contain Id, Type or EventName.
            var parameters = properties.ToDictionary(x => x.Key, x => x.Value);

            if (message.IsEventBasedMessage && !string.IsNullOrWhiteSpace(message.EventName))
            {
                parameters.Add("EventName", message.EventName);
            }

            var trigger = Trigger.Create("ncp", parameters);

            // With no subscribers nothing is raised, yet the message is still reported as handled
            // successfully.
            NotificationReceived?.Invoke(this, new TriggerEventArgs(trigger));
            return HandleResult.HandledSuccessfully;
        }
    }
}
