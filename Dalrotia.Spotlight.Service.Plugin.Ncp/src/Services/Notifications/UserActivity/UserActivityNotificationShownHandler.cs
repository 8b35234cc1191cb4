/*
 * Records the moment the user-activity notification is shown by writing the current time to
 * "LastUserActivityNotificationShownTime" in the Advanced settings.
 * UserActivityNotificationShownRecently reads that value to hold back the next user-activity event
 * until its idle window has passed. Other notifications leave the setting untouched.
 */
using System;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Utils.Ncp.EventBasedMessaging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Core.Notifications;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.Notifications.UserActivity
{
    [ExportEx(typeof(INotificationShownHandler))]
    internal sealed class UserActivityNotificationShownHandler : INotificationShownHandler
    {
        private readonly IUserActivityProductEventFeature _feature;
        private readonly IGlobalSettings _settings;
        private readonly IClock _clock;

        public UserActivityNotificationShownHandler(
            IUserActivityProductEventFeature feature,
            IGlobalSettings settings,
            IClock clock)
        {
            _feature = feature;
            _settings = settings;
            _clock = clock;
        }

        public void Handle(InProductMessage message, bool suppressTelemetry)
        {
            // All four checks must pass. The trigger name must be "ncp", and the "EventName"
            // parameter must exist, be non-blank, and equal the feature's event name under the
            // default ordinal, case-sensitive comparison.
            if ("ncp".Equals(message.Trigger.Name)
                && message.Trigger.Parameters.TryGetValue("EventName", out string eventName)
                && !string.IsNullOrWhiteSpace(eventName)
                && eventName.Equals(_feature.EventName))
            {
                _settings.Write(SettingsSections.Advanced, "LastUserActivityNotificationShownTime", _clock.Now);
            }
        }
    }
}
