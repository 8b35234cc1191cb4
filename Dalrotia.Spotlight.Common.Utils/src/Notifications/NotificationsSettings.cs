/*
 * Reads notification options from the Notifications section of the global settings on each
 * property access. Defaults apply when a value is absent: command-line triggers off, a 295-second
 * action timeout, and NotificationLevel.All.
 */
using Dalrotia.Spotlight.Common.Utils.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Notifications
{
    [ExportEx(typeof(INotificationsSettings))]
    public class NotificationsSettings : INotificationsSettings
    {
        private const int RtpBehaviorDetectionDefaultActionTimeoutInSec = 295;
        private readonly IReadOnlyGlobalSettings _globalSettings;

        public NotificationsSettings(IReadOnlyGlobalSettings globalSettings)
        {
            _globalSettings = globalSettings;
        }

        public bool AllowCommandLineTriggers =>
            _globalSettings.Read(SettingsSections.Notifications, "AllowCommandLineTriggers", false);

        /// <summary>
        /// The setting is read as a whole number of seconds, so the default 295 becomes a TimeSpan
        /// of 4 minutes 55 seconds.
        /// </summary>
        public System.TimeSpan RtpBehaviorDetectionActionTimeout =>
            System.TimeSpan.FromSeconds(_globalSettings.Read(SettingsSections.Notifications,
                "RtpBehaviorDetectionActionTimeout", RtpBehaviorDetectionDefaultActionTimeoutInSec));

        public NotificationLevel NotificationLevel =>
            _globalSettings.Read(SettingsSections.Notifications, "NotificationLevel", Notifications.NotificationLevel.All);
    }
}
