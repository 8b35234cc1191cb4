using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Microsoft.Win32;

namespace Dalrotia.Spotlight.Common.Utils.Settings
{
    /// <summary>
    /// Keeps each setting as a string value in the registry, below rootKey\section, through the
    /// registry backend of this process.
    /// </summary>
    public class DirectAccessRegistryStorage : IKeyValueStorage
    {
        private readonly IRegistry _registry;
        private readonly string _rootKey;

        public DirectAccessRegistryStorage(IRegistry registry, string rootKey)
        {
            _registry = registry;
            _rootKey = rootKey;
        }

        public T Read<T>(SettingsSections section, string name, T defaultValue)
        {
            var value = _registry.GetValue(GetKey(section), name, null);
            return SettingsSerializer.TryDeserialize(ToText(value), defaultValue);
        }

        public IEnumerable<RawSetting> ReadAll(SettingsSections section)
        {
            var key = GetKey(section);
            return _registry.GetValueNames(null, key)
                            .Select(name => new RawSetting { Name = name, Value = ToText(_registry.GetValue(key, name, null)) })
                            .ToList();
        }

        public bool Write<T>(SettingsSections section, string name, T value)
        {
            return _registry.SetValue(GetKey(section), name, SettingsSerializer.Serialize(value), RegistryValueKind.String);
        }

        public bool Delete(SettingsSections section, string name)
        {
            return _registry.DeleteValue(GetKey(section), name);
        }

        private string GetKey(SettingsSections section)
        {
            return section == SettingsSections.None ? _rootKey : Path.Combine(_rootKey, section.ToString());
        }

        /// <summary>
        /// Values written by other tools may be numbers (DWORD) rather than strings.
        /// </summary>
        internal static string ToText(object value)
        {
            return value as string ?? (value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture));
        }
    }
}
