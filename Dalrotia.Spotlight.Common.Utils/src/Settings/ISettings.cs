namespace Dalrotia.Spotlight.Common.Utils.Settings
{
    /// <summary>
    /// Settings that can be read and written; a read without a default gives default(T) when the
    /// value is missing.
    /// </summary>
    public interface ISettings : IReadOnlySettings
    {
        new T Read<T>(SettingsSections section, string entryName, T defaultValue = default);

        /// <summary>
        /// False when the value could not be stored.
        /// </summary>
        bool Write<T>(SettingsSections section, string entryName, T value);

        bool Delete(SettingsSections section, string entryName);
    }
}
