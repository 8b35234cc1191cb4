/*
 * User-activity condition that is met when no notification has been shown within an allowed
 * window. The window comes from the Advanced setting "UserActivityNoIpmSeconds" and defaults to 2
 * hours. If no last-shown time is stored, the condition is met. For example, with no setting and a
 * notification shown 90 minutes ago, 90 min > 120 min is false, so the condition is not met.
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
    internal sealed class NoIpmsShownRecently : IUserActivityCondition
    {
        private readonly IGlobalSettings _settings;
        private readonly IClock _clock;

        public NoIpmsShownRecently(IGlobalSettings settings, IClock clock)
        {
            _settings = settings;
            _clock = clock;
        }

        public bool IsMet(UserActivityInfo info)
        {
            // The comparison is strict: exactly the window's length ago still counts as too
            // recent.
            return _settings.Read<DateTime>(SettingsSections.Notifications, "LastNotificationShownTime")
                .Select(lastShown => _clock.Now - lastShown > GetAllowedNoIpmTimeFrame())
                .ValueOr(true);
        }

        private TimeSpan GetAllowedNoIpmTimeFrame()
        {
            var result = _settings.Read<int>(SettingsSections.Advanced, "UserActivityNoIpmSeconds");
            // An absent setting falls back to two hours, while a stored value is used as seconds.
            return result.Select(seconds => TimeSpan.FromSeconds(seconds))
                .ValueOr(TimeSpan.FromHours(2));
        }
    }
}
