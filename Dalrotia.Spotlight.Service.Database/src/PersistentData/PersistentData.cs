/*
 * Maps section and key settings onto a database service, where each section is a collection of
 * KeyVal documents. Write upserts one document. Read finds it by key and converts the stored
 * object to T through the type's TypeDescriptor converter. Delete queries first so it can report
 * whether the key existed.
 */
using System.ComponentModel;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Database.PersistentData
{
    [ExportEx(typeof(IPersistentData))]
    public class PersistentData : IPersistentData
    {
        private readonly IDatabaseService _databaseService;

        public PersistentData(IDatabaseService databaseService)
        {
            _databaseService = databaseService;
        }

        public T Read<T>(string section, string key, T defaultValue)
        {
            var persistentKeyValues = _databaseService.Find<KeyVal>(section, kv => kv.Key == key);
            var converter = TypeDescriptor.GetConverter(typeof(T));

            if (persistentKeyValues.Count > 0)
            {
                var value = persistentKeyValues.First().Value;

                // If the value is null or the converter cannot convert from its runtime type, a
                // direct cast to T is used instead; e.g. a stored string "5" read as int goes
                // through the Int32 converter rather than the cast.
                if (value == null || !converter.CanConvertFrom(value.GetType()))
                {
                    return (T)value;
                }

                return (T)converter.ConvertFrom(value);
            }

            return defaultValue;
        }

        public void Write<T>(string section, string key, T value)
        {
            _databaseService.UpdateOrInsert(section, new KeyVal(key, value));
        }

        public bool Delete(string section, string key)
        {
            // Checking first lets the return value say whether a matching key was found before
            // deleting.
            if (_databaseService.Find<KeyVal>(section, kv => kv.Key == key).Count > 0)
            {
                _databaseService.Delete<KeyVal>(section, kv => kv.Key == key);
                return true;
            }

            return false;
        }
    }
}
