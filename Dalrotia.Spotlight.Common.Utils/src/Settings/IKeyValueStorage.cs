namespace Dalrotia.Spotlight.Common.Utils.Settings
{
    public interface IKeyValueStorage : IReadOnlyKeyValueStorage
    {
        bool Write<T>(SettingsSections section, string name, T value);

        bool Delete(SettingsSections section, string name);
    }
}
