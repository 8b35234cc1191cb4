/*
 * User-activity condition that spaces out the user-activity notification itself. It is met when
 * the time stored under "LastUserActivityNotificationShownTime" is older than an idle window.
 * UserActivityNotificationShownHandler writes that time. The window comes from
 * "UserActivityNotificationIdleSeconds" and defaults to 7 days. For example, a notification shown
 * 3 days ago with no setting gives 3 > 7, which is false, so no new event is sent.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Services.Systray;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.Notifications.UserActivity.Conditions
{
    [ExportEx(typeof(IUserActivityCondition))]
    internal sealed class UserActivityNotificationShownRecently : IUserActivityCondition
    {
        private readonly IGlobalSettings _settings;
        private readonly IClock _clock;

        public UserActivityNotificationShownRecently(IGlobalSettings settings, IClock clock)
        {
            _settings = settings;
            _clock = clock;
        }

        public bool IsMet(UserActivityInfo info)
        {
            // A missing timestamp means the notification was never recorded as shown, so the
            // condition is met.
            return _settings.Read<DateTime>(SettingsSections.Advanced, "LastUserActivityNotificationShownTime")
                .Select(lastShown => _clock.Now - lastShown > GetNotificationIdleTime())
                .ValueOr(true);
        }

        private TimeSpan GetNotificationIdleTime()
        {
            var result = _settings.Read<int>(SettingsSections.Advanced, "UserActivityNotificationIdleSeconds");
            return result.Select(seconds => TimeSpan.FromSeconds(seconds))
                .ValueOr(TimeSpan.FromDays(7));
        }
    }
}
