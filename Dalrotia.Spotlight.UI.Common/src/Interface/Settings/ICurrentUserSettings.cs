using System;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Settings;

namespace Dalrotia.Spotlight.UI.Common.Interface.Settings
{
    /// <summary>
    /// The settings of the signed-in Windows user, read and written; CurrentUserSettings is the
    /// implementation. SettingChanged tells which entry a Write stored.
    /// </summary>
    public interface ICurrentUserSettings : IUserSettings
    {
        event EventHandler<SettingChangeArgs> SettingChanged;

        /// <summary>
        /// Declared again so that the two-argument read gives a Maybe here too, as on
        /// IReadOnlyGlobalSettings.
        /// </summary>
        new Maybe<T> Read<T>(SettingsSections section, string entryName);
    }
}
