using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Common.Utils.Settings
{
    /// <summary>
    /// The machine-wide settings below the product's registry key, read-only.
    /// </summary>
    public interface IReadOnlyGlobalSettings : IReadOnlySettings
    {
        /// <summary>
        /// Declared again here so that on a settings object that is also writable (IGlobalSettings)
        /// the two-argument read still gives a Maybe.
        /// </summary>
        new Maybe<T> Read<T>(SettingsSections section, string entryName);
    }
}
