/*
 * Document stored in each section collection by PersistentData; the key is the document id, so a
 * section holds one value per key.
 */
using LiteDB;

namespace Dalrotia.Spotlight.Service.Database.PersistentData
{
    public class KeyVal
    {
        [BsonId]
        public string Key { get; set; }
        public object Value { get; set; }

        public KeyVal()
        {

        }

        public KeyVal(string key, object val)
        {
            Key = key;
            Value = val;
        }
    }
}
