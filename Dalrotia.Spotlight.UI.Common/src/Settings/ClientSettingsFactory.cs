/*
 * Builds the two settings objects the UI uses and exports them to the container through factory
 * methods. Global settings are read-only and go through the registry service under the product
 * key. Current-user settings read and write the registry directly under the user key. Each object
 * is created on first request, and the same instance is returned on every later call.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.UI.Common.Interface.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Common.Settings
{
    public class ClientSettingsFactory
    {
        private readonly Lazy<IReadOnlyGlobalSettings> _globalSettings;
        private readonly Lazy<ICurrentUserSettings> _currentUserSettings;

        public ClientSettingsFactory(IRegistryServiceBase registryService, IRegistry registry)
        {
            // Lazy with its default thread-safety mode runs each factory at most once, even if
            // both exports are resolved concurrently.
            _globalSettings = new Lazy<IReadOnlyGlobalSettings>(() =>
                new ReadOnlySettings(new RegistryServiceBasedStorage(registryService, ProductDefinitions.RegKey)));
            _currentUserSettings = new Lazy<ICurrentUserSettings>(() =>
                new CurrentUserSettings(new DirectAccessRegistryStorage(registry, ProductDefinitions.UserRegKey)));
        }

        [ExportEx(typeof(IReadOnlyGlobalSettings))]
        public IReadOnlyGlobalSettings GetGlobal() => _globalSettings.Value;

        [ExportEx(typeof(ICurrentUserSettings))]
        [ExportEx(typeof(IUserSettings))]
        public ICurrentUserSettings GetCurrentUser() => _currentUserSettings.Value;
    }

    /// <summary>
    /// Settings backed by whatever storage is passed in; a Write that the storage accepted is
    /// reported through SettingChanged.
    /// </summary>
    public class CurrentUserSettings : Dalrotia.Spotlight.Common.Utils.Settings.Settings, ICurrentUserSettings
    {
        public CurrentUserSettings(IKeyValueStorage storage) : base(storage)
        {
        }

        public event EventHandler<SettingChangeArgs> SettingChanged;

        /// <summary>
        /// Declared with new, not override, so a call made through a reference typed as the base
        /// Settings class goes straight to base.Write and raises no SettingChanged.
        /// </summary>
        public new bool Write<T>(SettingsSections section, string entryName, T value)
        {
            var written = base.Write(section, entryName, value);
            if (written)
            {
                // The args carry only the section and key, not the value, so handlers read the new
                // value back from the settings.
                SettingChanged?.Invoke(this, new SettingChangeArgs { Section = section, Key = entryName });
            }

            return written;
        }
    }
}
