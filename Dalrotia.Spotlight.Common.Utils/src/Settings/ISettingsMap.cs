/*
 * Produces the full list of Setting objects and looks up a setting's typed default value by name.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Settings;

namespace Dalrotia.Spotlight.Common.Utils.Settings
{
    public interface ISettingsMap
    {
        IEnumerable<Setting> ToSettings();
        T GetDefaultValue<T>(string settingName);
    }
}
