/*
 * Stores a per-user flag in the current user's settings, under the software updater section. Each
 * get or set reads or writes through to the store, with no caching here.
 */
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.UI.Common.Interface.Settings;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.Shared
{
    [ExportEx(typeof(ISoftwareUpdaterUiSettings))]
    public class SoftwareUpdaterUiSettings : ISoftwareUpdaterUiSettings
    {
        private readonly ICurrentUserSettings _currentUserSettings;

        public SoftwareUpdaterUiSettings(ICurrentUserSettings currentUserSettings)
        {
            _currentUserSettings = currentUserSettings;
        }

        /// <summary>
        /// Reads false when nothing has been stored yet. The key is the property's name, so
        /// renaming the property changes the stored key.
        /// </summary>
        public bool WasIntroShown
        {
            get => _currentUserSettings.Read(SettingsSections.SoftwareUpdater, nameof(WasIntroShown), false);
            set => _currentUserSettings.Write(SettingsSections.SoftwareUpdater, nameof(WasIntroShown), value);
        }
    }
}
