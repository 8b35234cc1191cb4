/*
 * Stores per-notification "don't show again" flags as booleans in the UserNotification section of
 * the global settings. The flag name is the notification key with a fixed suffix.
 */
using Dalrotia.Spotlight.Common.Interface.Notifications;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using DryIocAttributes;
using static Dalrotia.Common.Guards.Guard;

namespace Dalrotia.Spotlight.Service.Core.Notifications
{
    [ExportEx(typeof(INotificationSuppressor))]
    [ExportEx(typeof(INotificationSuppressionInfo))]
    public class NotificationSuppressor : INotificationSuppressor, INotificationSuppressionInfo
    {
        private readonly IGlobalSettings _settings;

        public NotificationSuppressor(IGlobalSettings settings)
        {
            _settings = settings;
        }

        public void Suppress(string notificationKey)
        {
            // Only ever writes true; nothing here clears a flag.
            _settings.Write(SettingsSections.UserNotification, GetRegistryKey(notificationKey), true);
        }

        public bool IsSuppressed(string notificationKey)
        {
            // A key that has never been written reads as false, meaning not suppressed.
            return _settings.Read(SettingsSections.UserNotification, GetRegistryKey(notificationKey), false);
        }

        private static string GetRegistryKey(string notificationKey)
        {
            // The key goes through a null-or-whitespace guard before the suffix is added. For
            // example, "update_reminder" becomes "update_reminder.dont_show_again".
            return NotNullOrWhitespace(notificationKey, nameof(notificationKey)) + ".dont_show_again";
        }
    }
}
