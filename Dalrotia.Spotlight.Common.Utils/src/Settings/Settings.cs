namespace Dalrotia.Spotlight.Common.Utils.Settings
{
    /// <summary>
    /// Reads through ReadOnlySettings and writes straight to the storage it was given.
    /// </summary>
    public class Settings : ReadOnlySettings, ISettings
    {
        private readonly IKeyValueStorage _storage;

        public Settings(IKeyValueStorage storage)
            : base(storage)
        {
            _storage = storage;
        }

        public bool Write<T>(SettingsSections section, string entryName, T value)
        {
            return _storage.Write(section, entryName, value);
        }

        public bool Delete(SettingsSections section, string entryName)
        {
            return _storage.Delete(section, entryName);
        }
    }
}
