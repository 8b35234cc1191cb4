/*
 * User-activity condition that is met only while the user's idle time is strictly below a limit.
 * The limit comes from "UserActivityAllowedIdleSeconds" in the Advanced section and defaults to
 * 300 seconds. For example, 299 s idle meets the condition, while exactly 300 s does not.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Services.Systray;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.Notifications.UserActivity.Conditions
{
    [ExportEx(typeof(IUserActivityCondition))]
    internal sealed class UserIsActive : IUserActivityCondition
    {
        private const ulong DefaultAllowedIdleSeconds = 300;
        private readonly IGlobalSettings _settings;

        public UserIsActive(IGlobalSettings settings)
        {
            _settings = settings;
        }

        public bool IsMet(UserActivityInfo info)
        {
            return info.UserIdleTime < GetDefaultAllowedIdleTime();
        }

        public TimeSpan GetDefaultAllowedIdleTime()
        {
            // The ulong from the settings read converts implicitly to the double that
            // TimeSpan.FromSeconds takes.
            return TimeSpan.FromSeconds(_settings.Read(
                SettingsSections.Advanced,
                "UserActivityAllowedIdleSeconds",
                DefaultAllowedIdleSeconds));
        }
    }
}
