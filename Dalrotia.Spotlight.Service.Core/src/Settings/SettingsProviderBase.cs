/*
 * Implements ISettingsProvider over one section of an ISettings store, with defaults and the full
 * setting list supplied by an ISettingsMap. Every operation calls the settings function afresh, so
 * a store that is missing at one call can be present at the next. When it is missing, reads fall
 * back to map defaults and writes return false, and each case logs an error. Successful changes
 * raise SettingsChanged with the names of the settings involved.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Settings;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Serilog;
using Setting = Dalrotia.Spotlight.Common.Interface.Settings.Setting;

namespace Dalrotia.Spotlight.Service.Core.Settings
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public abstract class SettingsProviderBase : ISettingsProvider
    {
        protected SettingsProviderBase(
            Func<Maybe<ISettings>> settings,
            ISettingsMap settingsMap,
            SettingsSections settingsSection)
        {
            _settings = settings;
            _settingsMap = settingsMap;
            _settingsSection = settingsSection;
        }

        /// <summary>
        /// Wraps a fixed store so the function always yields Some.
        /// </summary>
        protected SettingsProviderBase(
            ISettings settings,
            ISettingsMap settingsMap,
            SettingsSections settingsSection)
            : this(() => Maybe.Some(settings), settingsMap, settingsSection)
        {
        }

        public abstract string Key { get; }

        public virtual bool SetSetting<T>(string name, T value) =>
            _settings().Match(settings =>
                {
                    // SettingsChanged is raised only when Write reports the value was stored.
                    var settingHasBeenWritten = settings.Write(_settingsSection, name, value);
                    if (settingHasBeenWritten)
                    {
                        SettingsChanged?.Invoke(this, new[] { name });
                    }

                    return settingHasBeenWritten;
                },
                () =>
                {
                    _logger.Error("Failed to write setting {Name}, settings are not initialized.", name);
                    return false;
                });

        public virtual T GetSetting<T>(string name) =>
            _settings().Match(
                settings => settings.Read(_settingsSection, name, _settingsMap.GetDefaultValue<T>(name)),
                () =>
                {
                    _logger.Error("Failed to read setting {Name}, settings are not initialized.", name);
                    return _settingsMap.GetDefaultValue<T>(name);
                });

        public virtual bool SetSettingsCollection(IEnumerable<Setting> value) =>
            _settings().Match(settings =>
                {
                    // Writes stop at the first failure and return false. Settings written before
                    // it stay written, and no SettingsChanged is raised for them. value is
                    // enumerated again for the event, so it must yield the same items both times.
                    foreach (var setting in value)
                    {
                        if (!settings.Write(_settingsSection, setting.Name, setting.Value))
                        {
                            return false;
                        }
                    }
                    
                    SettingsChanged?.Invoke(this, value.Select(x =>x.Name).ToArray());
                    return true;
                },
                () =>
                {
                    _logger.Error("Failed to set settings collection, settings are not initialized.");
                    return false;
                });

        public virtual IEnumerable<Setting> GetSettingsCollection() =>
            _settings().Match(settings => _settingsMap.ToSettings()
                    .InitializeFrom(settings.ReadAll(_settingsSection)),
                () =>
                {
                    _logger.Error("Failed to get settings collection, settings are not initialized.");
                    return new List<Setting>();
                });

        public virtual T Reset<T>(string name)
        {
            // The event is raised after Delete whatever Delete returned. The map default is
            // returned even when no store exists, which is what GetSetting falls back to for a
            // deleted name.
            _settings().Match(
                settings =>
                {
                    settings.Delete(_settingsSection, name);
                    SettingsChanged?.Invoke(this, new[] { name });
                },
                () => _logger.Error("Failed to reset setting {Name}, settings are not initialized.", name));

            return _settingsMap.GetDefaultValue<T>(name);
        }

        public event EventHandler<string[]> SettingsChanged;

        private readonly ILogger _logger = LoggerFactory.GetLogger<SettingsProviderBase>();
        private readonly Func<Maybe<ISettings>> _settings;
        private readonly ISettingsMap _settingsMap;
        private readonly SettingsSections _settingsSection;
    }
}
