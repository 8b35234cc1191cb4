/*
 * Exposes the notification level as a settings provider registered under "Notifications", backed
 * by the shared global settings rather than by any one user's settings.
 */
namespace Dalrotia.Spotlight.Service.Core.Settings
{
    using Dalrotia.Spotlight.Common.Interface.Settings;
    using Dalrotia.Spotlight.Common.Utils.Notifications;
    using Dalrotia.Spotlight.Common.Utils.Settings;
    using Dalrotia.Spotlight.Service.Core.Interface.Settings;
    using Dalrotia.Spotlight.Service.Licensing;
    using DryIocAttributes;

    [ExportEx("Notifications", typeof(ISettingsProvider))]
    public class NotificationSettingsProvider : SettingsProviderBase
    {
        /// <summary>
        /// The map holds a single entry, NotificationLevel, which defaults to NotificationLevel.All
        /// and is marked as not needing UAC.
        /// </summary>
        private static readonly SettingsMap SettingsMap = new SettingsMap()
        {
            { "NotificationLevel", new SettingInfo { DefaultValue = NotificationLevel.All, IsUacRequired = false } },
        };

        public NotificationSettingsProvider(IGlobalSettings settings, ILicenseProvider licenseProvider)
            : base(settings, SettingsMap, SettingsSections.Notifications)
        {
        }

        public override string Key => "Notifications";
    }
}
