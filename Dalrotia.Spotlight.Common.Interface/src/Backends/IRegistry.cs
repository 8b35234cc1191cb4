/*
 * Wraps Windows registry access behind string key names, so callers pass a root name and a subkey
 * path instead of RegistryKey objects. Most key and value methods accept an optional wow64 flag
 * that defaults to false, and most mutating calls return a bool. It also turns user names into
 * SIDs and SIDs back into user names.
 */
using System.Collections.Generic;
using Microsoft.Win32;

namespace Dalrotia.Spotlight.Common.Interface.Backends
{
    public interface IRegistry
    {
        bool CreateKey(string rootKeyName, string subKeyName, bool wow64 = false);

        bool CreateProtectedKey(string rootKeyName, string subKeyName, bool wow64 = false);

        bool ProtectKey(string rootKeyName, string subKeyName, bool wow64 = false);

        bool ContainsKey(string rootKeyName, string subKeyName, bool wow64 = false);

        bool DeleteKey(string rootKeyName, string subKeyName, bool wow64 = false);

        bool ImportKey(string fileName);

        bool RenameKey(string baseKey, string subKeyName, string newSubKeyName);

        bool MoveKey(string keyName, bool key64, string newKeyName, bool newKey64, bool keepOriginalKey);

        List<string> GetSubKeyNames(string rootKeyName, string subKeyName, bool wow64 = false);

        /// <summary>
        /// defaultValue is supplied by the caller here; GetStringValue's default parameter is null
        /// when none is passed.
        /// </summary>
        object GetValue(string keyName, string valueName, object defaultValue, bool wow64 = false);

        string GetStringValue(string keyName, string valueName, string defaultValue = null, bool isWow64 = false);

        RegistryValueKind GetValueKind(string keyName, string valueName, bool wow64 = false);

        /// <summary>
        /// valueKind is the Microsoft.Win32 RegistryValueKind, so the caller chooses the stored
        /// type, such as DWord or String.
        /// </summary>
        bool SetValue(string keyName, string valueName, object value, RegistryValueKind valueKind, bool wow64 = false);

        bool SetIntegerValue(string keyName, string valueName, int value, bool wow64 = false);

        bool DeleteValue(string keyName, string valueName, bool wow64 = false);

        bool ContainsValue(string keyName, string valueName, bool wow64 = false);

        /// <summary>
        /// MoveValue's wow64 has no default, so every caller must pass it.
        /// </summary>
        bool MoveValue(string sourcePath, string destPath, string valueName, bool wow64);

        /// <summary>
        /// ReadInteger, unlike its neighbours, takes no wow64 parameter.
        /// </summary>
        int ReadInteger(string keyName, string valueName, int defaultValue);

        List<string> GetValueNames(string rootKeyName, string subKeyName, bool wow64 = false);

        /// <summary>
        /// Gets the user SID.
        /// </summary>
        /// <param name="userName">Name of the user (with or without domain).</param>
        string GetSidByUserName(string userName);

        /// <summary>
        /// Gets the UPN from a given SID.
        /// </summary>
        /// <param name="userSid">The user SID.</param>
        string GetUserNameBySid(string userSid);
    }
}
