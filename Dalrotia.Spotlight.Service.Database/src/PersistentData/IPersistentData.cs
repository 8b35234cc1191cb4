/*
 * Contract for typed values addressed by a section and a key, with Read returning the supplied
 * default when the key is absent.
 */
namespace Dalrotia.Spotlight.Service.Database.PersistentData
{
    public interface IPersistentData
    {
        T Read<T>(string section, string key, T defaultValue);
        void Write<T>(string section, string key, T value);
        bool Delete(string section, string key);
    }
}
