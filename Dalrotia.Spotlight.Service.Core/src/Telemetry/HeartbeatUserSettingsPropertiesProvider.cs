/*
 * Adds the interface color scheme of the currently active user to heartbeat telemetry as a single
 * "theme" property.
 */
using DryIocAttributes;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Telemetry;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;

namespace Dalrotia.Spotlight.Service.Core.Telemetry
{
    [ExportEx(typeof(IHeartbeatPropertiesProvider))]
    public class HeartbeatUserSettingsPropertiesProvider : IHeartbeatPropertiesProvider
    {
        private readonly ISettingsFactory _settingsFactory;

        public HeartbeatUserSettingsPropertiesProvider(ISettingsFactory settingsFactory)
        {
            _settingsFactory = settingsFactory;
        }

        /// <summary>
        /// Always sends a theme; when there is no active user, or the user has none stored, "Dark"
        /// is used.
        /// </summary>
        public IEnumerable<KeyValuePair<string, object>> GetProperties()
        {
            // Because this is an iterator, the theme is read only when the sequence is enumerated,
            // not when GetProperties is called.
            yield return new KeyValuePair<string, object>("theme", CurrentColorScheme);
        }

        /// <summary>
        /// This is evaluated on every access and never cached, so each heartbeat reflects the user
        /// who is active at that moment and that user's stored scheme.
        /// </summary>
        private string CurrentColorScheme =>
            _settingsFactory.GetCurrentActiveUser().Match(
                userSettings => userSettings.Read(SettingsSections.UserInterface, "ColorScheme", "Dark"),
                () => "Dark");
    }
}
