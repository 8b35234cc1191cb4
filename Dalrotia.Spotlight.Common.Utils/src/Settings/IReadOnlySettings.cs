using System.Collections.Generic;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Common.Utils.Settings
{
    public interface IReadOnlySettings
    {
        T Read<T>(SettingsSections section, string entryName, T defaultValue);

        /// <summary>
        /// None when the value is missing or does not parse; T must not be a Nullable.
        /// </summary>
        Maybe<T> Read<T>(SettingsSections section, string entryName);

        IEnumerable<RawSetting> ReadAll(SettingsSections section);
    }
}
