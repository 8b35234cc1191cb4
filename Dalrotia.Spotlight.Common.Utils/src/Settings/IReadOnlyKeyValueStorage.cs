using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Utils.Settings
{
    /// <summary>
    /// Typed values stored as text under a root key, one section a subkey.
    /// </summary>
    public interface IReadOnlyKeyValueStorage
    {
        /// <summary>
        /// A missing value, or one that does not parse as T, gives defaultValue.
        /// </summary>
        T Read<T>(SettingsSections section, string name, T defaultValue);

        IEnumerable<RawSetting> ReadAll(SettingsSections section);
    }
}
