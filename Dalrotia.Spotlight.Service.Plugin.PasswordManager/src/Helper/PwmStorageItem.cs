using LiteDB;

namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.Helper
{
    /// <summary>
    /// One value of the password manager's local storage; the key is the document id, so setting a
    /// key again replaces its value.
    /// </summary>
    public class PwmStorageItem
    {
        [BsonId]
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
