/*
 * Reads and writes the Windows registry through full key paths of the form root\sub\key. Each path
 * is split into a root name and a subkey, and the matching hive is opened in the 32-bit or 64-bit
 * view. Most methods log a failure and return false, an empty list or a default instead of
 * throwing. When the process runs as LocalSystem, paths under the current-user root are redirected
 * to the hive of the SID that IImpersonate reports as active. Renaming uses native advapi32 calls,
 * importing runs reg.exe, and key moves recurse through subkeys before copying values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Microsoft.Win32;

namespace Dalrotia.Spotlight.Common.Utils.Settings
{
    using DryIocAttributes;
    using Interface.Backends;
    using Serilog;

    /// <summary>
    /// Exported as IRegistry through the DryIoc attributes. Apart from the two fields fixed at
    /// construction it keeps no state, so calls don't depend on each other or on their order.
    /// </summary>
    [ExportEx(typeof(IRegistry))]
    public class Registry : IRegistry
    {
        /// <summary>
        /// Asked for the active user's SID each time a current-user path is parsed while
        /// redirection is enabled.
        /// </summary>
        private readonly IImpersonate _impersonate;
        /// <summary>
        /// Set once in the constructor and true only when the process identity is LocalSystem;
        /// ParseRegistryKey reads it to decide whether to redirect current-user paths.
        /// </summary>
        private readonly bool _isImpersonationEnabled;
        private readonly ILogger _logger = LoggerFactory.GetLogger<Registry>(Component.Default);

        /// <summary>
        /// The identity is checked only here, so the redirection rule can't change for the lifetime
        /// of the instance; the WindowsIdentity is disposed straight after the check.
        /// </summary>
        public Registry(IImpersonate impersonate)
        {
            _impersonate = impersonate;
            using (var currentIdentity = System.Security.Principal.WindowsIdentity.GetCurrent())
            {
                _isImpersonationEnabled = currentIdentity.IsSystem;
            }
        }

        /// <summary>
        /// A null or empty rootKeyName means subKeyName holds the full path, which is split here;
        /// the other two-name methods follow the same convention. CreateSubKey opens the key if it
        /// already exists and creates every missing level, so repeated calls still return true.
        /// </summary>
        public bool CreateKey(string rootKeyName, string subKeyName, bool wow64 = false)
        {
            try
            {
                if (string.IsNullOrEmpty(rootKeyName))
                {
                    ParseRegistryKey(subKeyName, out rootKeyName, out subKeyName);
                }

                using (var rootKey = OpenBaseKey(rootKeyName, wow64))
                {
                    rootKey.CreateSubKey(subKeyName);
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Can't create registry key");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Uses the same path handling as CreateKey, but passes the access list from
        /// GetProtectedRegistrySecurity, which covers only LocalSystem and Administrators, for the
        /// key it creates.
        /// </summary>
        public bool CreateProtectedKey(string rootKeyName, string subKeyName, bool wow64 = false)
        {
            try
            {
                if (string.IsNullOrEmpty(rootKeyName))
                {
                    ParseRegistryKey(subKeyName, out rootKeyName, out subKeyName);
                }

                using (var rootKey = OpenBaseKey(rootKeyName, wow64))
                {
                    rootKey.CreateSubKey(subKeyName, RegistryKeyPermissionCheck.Default, GetProtectedRegistrySecurity());
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Can't create protected registry key");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Opens the key writable and replaces its access list with the protected one. If the key
        /// doesn't exist, nothing changes and true is still returned.
        /// </summary>
        public bool ProtectKey(string rootKeyName, string subKeyName, bool wow64 = false)
        {
            try
            {
                if (string.IsNullOrEmpty(rootKeyName))
                {
                    ParseRegistryKey(subKeyName, out rootKeyName, out subKeyName);
                }

                using (var rootKey = OpenBaseKey(rootKeyName, wow64))
                using (var subKey = rootKey.OpenSubKey(subKeyName, true))
                {
                    subKey?.SetAccessControl(GetProtectedRegistrySecurity());
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Can't protect registry key");
                return false;
            }

            return true;
        }

        /// <summary>
        /// A missing key and any failure, such as a path with no backslash, both give false, so
        /// callers can't tell them apart.
        /// </summary>
        public bool ContainsKey(string rootKeyName, string subKeyName, bool wow64 = false)
        {
            try
            {
                if (string.IsNullOrEmpty(rootKeyName))
                {
                    ParseRegistryKey(subKeyName, out rootKeyName, out subKeyName);
                }

                using (var rootKey = OpenBaseKey(rootKeyName, wow64))
                using (var subKey = rootKey.OpenSubKey(subKeyName))
                {
                    return subKey != null;
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Check key exists failed.");
                return false;
            }
        }

        /// <summary>
        /// The key is removed from its parent with DeleteSubKeyTree, which also deletes all its
        /// descendants. For example, Software\App\Old gives parent Software\App and name Old. A
        /// subkey with no backslash, such as just Software, is refused, so a key directly under a
        /// hive is never deleted here. A missing parent gives false without logging, and a missing
        /// target makes DeleteSubKeyTree throw, which is logged.
        /// </summary>
        public bool DeleteKey(string rootKeyName, string subKeyName, bool wow64 = false)
        {
            try
            {
                if (string.IsNullOrEmpty(rootKeyName))
                {
                    ParseRegistryKey(subKeyName, out rootKeyName, out subKeyName);
                }

                using (var rootKey = OpenBaseKey(rootKeyName, wow64))
                {
                    var index = subKeyName.LastIndexOf('\\');
                    if (index < 0)
                    {
                        throw new Exception("try to delete first level subkey " + subKeyName);
                    }

                    var parentKeyName = subKeyName.Substring(0, index);
                    var deletedKeyName = subKeyName.Substring (index + 1);

                    using (var parentKey = rootKey.OpenSubKey(parentKeyName, true))
                    {
                        if (parentKey != null)
                        {
                            parentKey.DeleteSubKeyTree(deletedKeyName);
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Can't delete registry key.");
            }

            return false;
        }

        /// <summary>
        /// Returns only the immediate child names. A missing key or any failure yields an empty
        /// list, which MoveKey treats as a key with no children.
        /// </summary>
        public List<string> GetSubKeyNames(string rootKeyName, string subKeyName, bool wow64 = false)
        {
            try
            {
                if (string.IsNullOrEmpty(rootKeyName))
                {
                    ParseRegistryKey(subKeyName, out rootKeyName, out subKeyName);
                }

                using (var rootKey = OpenBaseKey(rootKeyName, wow64))
                using (var subKey = rootKey.OpenSubKey(subKeyName))
                {
                    return (subKey == null) ? new List<string>() : subKey.GetSubKeyNames().ToList();
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Check key exists failed.");
                return new List<string>();
            }
        }

        /// <summary>
        /// Unlike the two-name methods, keyName must always be the full path. Expandable string
        /// values come back with their %VARIABLE% references unexpanded. A missing key, a missing
        /// value or any failure all give defaultValue.
        /// </summary>
        public object GetValue(string keyName, string valueName, object defaultValue, bool wow64 = false)
        {
            try
            {
                string rootKeyName;
                string subKey;
                ParseRegistryKey(keyName, out rootKeyName, out subKey);

                using (var rootKey = OpenBaseKey(rootKeyName, wow64))
                using (var subKeyObject = rootKey.OpenSubKey(subKey))
                {
                    return subKeyObject == null
                               ? defaultValue
                               : subKeyObject.GetValue(valueName, defaultValue, RegistryValueOptions.DoNotExpandEnvironmentNames);
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Can't get registry value \"{ValueName}\" from key \"{KeyName}\".", valueName, keyName);
                return defaultValue;
            }
        }

        public string GetStringValue(string keyName, string valueName, string defaultValue = null, bool isWow64 = false)
        {
            // A stored value that is not a string, for example a DWORD, yields defaultValue.
            return GetValue(keyName, valueName, defaultValue, isWow64) as string ?? defaultValue;
        }

        /// <summary>
        /// GetValue is checked first, so a missing key or missing value gives Unknown instead of
        /// the exception GetValueKind raises for an absent value.
        /// </summary>
        public RegistryValueKind GetValueKind(string keyName, string valueName, bool wow64 = false)
        {
            try
            {
                string rootKeyName, subKey;
                ParseRegistryKey(keyName, out rootKeyName, out subKey);

                using (var rootKey = OpenBaseKey(rootKeyName, wow64))
                using (var subKeyObject = rootKey.OpenSubKey(subKey))
                {
                    return subKeyObject?.GetValue(valueName) == null ? RegistryValueKind.Unknown : subKeyObject.GetValueKind(valueName);
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Can't get registry value kind \"{ValueName}\" from key \"{KeyName}\".", valueName, keyName);
                return RegistryValueKind.Unknown;
            }
        }

        /// <summary>
        /// Uses CreateSubKey rather than OpenSubKey, so a missing key path is created before the
        /// value is written with the given kind. A value whose type doesn't fit valueKind makes
        /// SetValue throw, which is logged and gives false.
        /// </summary>
        public bool SetValue(string keyName, string valueName, object value, RegistryValueKind valueKind, bool wow64 = false)
        {
            try
            {
                string rootKeyName, subKey;
                ParseRegistryKey(keyName, out rootKeyName, out subKey);

                using (var rootKey = OpenBaseKey(rootKeyName, wow64))
                using (var subKeyObject = rootKey.CreateSubKey(subKey))
                {
                    subKeyObject?.SetValue(valueName, value, valueKind);
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Can't set registry value \"{ValueName}\" in key \"{KeyName}\".", valueName, keyName);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Writes through the framework's static Registry.SetValue with the whole keyName, which
        /// creates the key if needed and stores a DWORD. The name doesn't pass through
        /// ParseRegistryKey, so the current-user redirection of the other methods doesn't apply.
        /// </summary>
        public bool SetIntegerValue(string keyName, string valueName, int value, bool wow64 = false)
        {
            try
            {
                Microsoft.Win32.Registry.SetValue(keyName, valueName, value, Microsoft.Win32.RegistryValueKind.DWord);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Can't set registry value \"{ValueName}\" in key \"{KeyName}\".", valueName, keyName);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Paths are compared case-insensitively, as registry names compare. Equal paths are
        /// refused because writing and then deleting in the same place would lose the value. The
        /// kind and the unexpanded value are read from the source and written to destPath through
        /// SetValue, which creates the destination key. The source value is deleted only after that
        /// write returns true, and both ends use the same view. A missing value makes GetValueKind
        /// throw, which is logged and gives false.
        /// </summary>
        public bool MoveValue(string sourcePath, string destPath, string valueName, bool wow64)
        {
            try
            {
                if (string.Equals(sourcePath, destPath, StringComparison.InvariantCultureIgnoreCase))
                {
                    throw new Exception("source and destination paths are the same");
                }

                string rootKeyName, subKey;
                ParseRegistryKey(sourcePath, out rootKeyName, out subKey);
                using (var rootKey = OpenBaseKey(rootKeyName, wow64))
                using (var subKeyObject = rootKey.OpenSubKey(subKey, true))
                {
                    if (subKeyObject == null)
                    {
                        throw new Exception("failed to open registry key");
                    }

                    var kind = subKeyObject.GetValueKind(valueName);
                    var value = subKeyObject.GetValue(
                        valueName,
                        null,
                        RegistryValueOptions.DoNotExpandEnvironmentNames);
                    if (SetValue(destPath, valueName, value, kind, wow64))
                    {
                        subKeyObject.DeleteValue(valueName);
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Can't move registry value {ValueName} from {SourcePath} to {DestPath}", valueName, sourcePath, destPath);
            }

            return false;
        }

        /// <summary>
        /// The static Registry.GetValue takes the full keyName and gives null when the key is
        /// missing, or defaultValue when only the value is missing; null falls through to
        /// defaultValue. Convert.ToInt32 also accepts numeric strings, so a stored "42" reads as
        /// 42. Text that isn't a number throws and yields defaultValue.
        /// </summary>
        public int ReadInteger(string keyName, string valueName, int defaultValue)
        {
            try
            {
                var val = Microsoft.Win32.Registry.GetValue(keyName, valueName, defaultValue);
                if (val != null)
                {
                    return Convert.ToInt32(val);
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Reading DWORD registry value error.");
            }

            return defaultValue;
        }

        public string GetSidByUserName(string userName)
        {
            return UserSid.GetUserSid(userName);
        }

        public string GetUserNameBySid(string userSid)
        {
            return UserSid.GetUserNameBySid(userSid);
        }

        /// <summary>
        /// The key is opened writable so the value can be removed. A missing key or value counts as
        /// success, so repeated calls return true; only exceptions give false.
        /// </summary>
        public bool DeleteValue(string keyName, string valueName, bool wow64 = false)
        {
            try
            {
                string rootKeyName, subKey;
                ParseRegistryKey(keyName, out rootKeyName, out subKey);

                using (var rootKey = OpenBaseKey(rootKeyName, wow64))
                using (var subKeyObject = rootKey.OpenSubKey(subKey, true))
                {
                    // value already does not exist so deletion is meaningless
                    if (subKeyObject?.GetValue(valueName) == null)
                    {
                        return true;
                    }

                    subKeyObject.DeleteValue(valueName);
                    return true;
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Can't delete registry value {ValueName} in key {KeyName}.", valueName, keyName);
            }

            return false;
        }

        /// <summary>
        /// A value counts as present only when GetValue returns non-null; a missing key or any
        /// failure gives false.
        /// </summary>
        public bool ContainsValue(string keyName, string valueName, bool wow64 = false)
        {
            try
            {
                string rootKeyName, subKey;
                ParseRegistryKey(keyName, out rootKeyName, out subKey);

                using (var rootKey = OpenBaseKey(rootKeyName, wow64))
                using (var subKeyObject = rootKey.OpenSubKey(subKey))
                {
                    return subKeyObject?.GetValue(valueName) != null;
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Can't check if registry value {ValueName} exists in key {KeyName}.", valueName, keyName);
            }

            return false;
        }

        /// <summary>
        /// Renames the child subKeyName of baseKey to newSubKeyName in place through native
        /// RegRenameKey, which the managed RegistryKey API lacks. baseKey is parsed like the other
        /// full paths, and its root name must then be one that RootKeyToNativePtr accepts. A
        /// nonzero status from opening or renaming gives false without logging. The handle opened
        /// with write access is closed in finally. No view flag is passed, so the process's own
        /// view applies.
        /// </summary>
        public bool RenameKey(string baseKey, string subKeyName, string newSubKeyName)
        {
            UIntPtr hKey = UIntPtr.Zero;
            try
            {
                string rootKeyName, subKey;
                ParseRegistryKey(baseKey, out rootKeyName, out subKey);
                var lastError = NativeMethods.RegOpenKeyExW(
                    RootKeyToNativePtr(rootKeyName),
                    subKey,
                    0,
                    (int)NativeMethods.RegSam.KEY_WRITE,
                    out hKey);
                if (lastError != 0) return false;
                return NativeMethods.RegRenameKey(hKey, subKeyName, newSubKeyName) == 0;
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to rename registry key");
                return false;
            }
            finally
            {
                NativeMethods.RegCloseKey(hKey);
            }
        }

        /// <summary>
        /// Moves depth first: each child is moved by a recursive call before MoveKeyInternal copies
        /// this key's own values. For example, A with children B and C moves A\B, then A\C, then
        /// A's values. All stops at the first child that returns false, which leaves later children
        /// and this key's values in place and returns false. When keepOriginalKey is false, each
        /// level deletes its source after copying. Path.Combine joins the names with a backslash on
        /// Windows.
        /// </summary>
        public bool MoveKey(string keyName, bool key64, string newKeyName, bool newKey64, bool keepOriginalKey)
        {
            var subKeyNames = GetSubKeyNames(null, keyName, key64);
            if (!subKeyNames.Any())
            {
                return MoveKeyInternal(keyName, key64, newKeyName, newKey64, keepOriginalKey);
            }

            return
                subKeyNames.Select(
                    subKey =>
                    MoveKey(Path.Combine(keyName, subKey), key64, Path.Combine(newKeyName, subKey), newKey64, keepOriginalKey)).All(
                        moveKeyResult => moveKeyResult)
                && MoveKeyInternal(keyName, key64, newKeyName, newKey64, keepOriginalKey);
        }

        /// <summary>
        /// Follows the same path convention as GetSubKeyNames. The list includes the empty name
        /// when the key has a default value set, and a missing key or any failure gives an empty
        /// list.
        /// </summary>
        public List<string> GetValueNames(string rootKeyName, string subKeyName, bool wow64 = false)
        {
            try
            {
                if (string.IsNullOrEmpty(rootKeyName))
                {
                    ParseRegistryKey(subKeyName, out rootKeyName, out subKeyName);
                }

                using (var rootKey = OpenBaseKey(rootKeyName, wow64))
                using (var subKey = rootKey.OpenSubKey(subKeyName))
                {
                    return (subKey == null) ? new List<string>() : subKey.GetValueNames().ToList();
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Check key exists failed.");
                return new List<string>();
            }
        }

        /// <summary>
        /// A null or empty fileName is treated as nothing to import and succeeds. reg.exe is run
        /// from the system directory, and success means exit code 0.
        /// </summary>
        public bool ImportKey(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return true;
            }

            if (!File.Exists(fileName))
            {
                _logger.Warning("File \"{FileName}\" is not found", fileName);
                return false;
            }

            // WOW64 file system redirection is switched off around the launch so that a 32-bit
            // process on 64-bit Windows reaches the native reg.exe in the system directory. It is
            // restored only if disabling succeeded, since oldValue is valid only then.
            var oldValue = IntPtr.Zero;
            var success = Win32Wow64.Wow64DisableWow64FsRedirection(ref oldValue);
            try
            {
                var fileExeName = Path.Combine(Environment.SystemDirectory, "reg.exe");
                var args = $"import \"{fileName}\"";
                _logger.Verbose("Import registry key cmd: {Command} {Arguments}", fileExeName, args);
                return ProcessLauncher.StartProcessAndWait(fileExeName, args, false) == 0;
            }
            finally
            {
                if (success)
                {
                    Win32Wow64.Wow64RevertWow64FsRedirection(oldValue);
                }
            }
        }

        /// <summary>
        /// Splits at the first backslash into a root name and the remainder, trimming any trailing
        /// backslashes. For example, Root\A\B\ gives root Root and subkey A\B, Root\ gives an empty
        /// subkey that opens the root itself, and a name with no backslash throws. The root
        /// comparison below is exact and case-sensitive, so a root written in different case isn't
        /// redirected.
        /// </summary>
        private void ParseRegistryKey(string registryKey, out string rootKeyName, out string subKey)
        {
            if (string.IsNullOrEmpty(registryKey))
            {
                throw new Exception("key is null or empty");
            }

            var index = registryKey.IndexOf('\\');
            if (index == -1)
            {
                throw new Exception("no subkeys found on parsing key " + registryKey);
            }

            rootKeyName = registryKey.Substring(0, index);
            subKey = registryKey.Length > index + 1
                         ? registryKey.Substring(index + 1).TrimEnd ('\\')
                         : string.Empty;
            // decide if we are impersonating
            if (_isImpersonationEnabled && rootKeyName == RegistryRoot.CurrentUser.Name)
            {
                // With an active SID, the path moves under the users root, so subkey Software\App
                // becomes <sid>\Software\App. With no SID, the current-user root is kept.
                string sid;
                if (_impersonate.GetActiveUserSid().TryGetValue(out sid))
                {
                    rootKeyName = RegistryRoot.Users.Name;
                    subKey = sid + "\\" + subKey;
                }
            }
        }

        /// <summary>
        /// wow64 true opens the 32-bit view and false the 64-bit view. The caller owns the returned
        /// base key, and every caller disposes it with using.
        /// </summary>
        private RegistryKey OpenBaseKey(string rootKeyName, bool wow64 = false)
        {
            var hive = RegistryRoot.GetRoot(rootKeyName).Hive;
            var view = wow64 ? RegistryView.Registry32 : RegistryView.Registry64;
            return RegistryKey.OpenBaseKey(hive, view);
        }

        /// <summary>
        /// Builds an access list that grants full control to LocalSystem and the built-in
        /// Administrators group only. SetAccessRuleProtection(true, false) blocks inheritance from
        /// the parent and drops inherited rules, so no other account gains access through the
        /// parent key.
        /// </summary>
        private static System.Security.AccessControl.RegistrySecurity GetProtectedRegistrySecurity()
        {
            var systemAccessRule = new System.Security.AccessControl.RegistryAccessRule(
                new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.LocalSystemSid, null),
                System.Security.AccessControl.RegistryRights.FullControl,
                System.Security.AccessControl.AccessControlType.Allow);

            var admRule = new System.Security.AccessControl.RegistryAccessRule(
                new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.BuiltinAdministratorsSid, null),
                System.Security.AccessControl.RegistryRights.FullControl,
                System.Security.AccessControl.AccessControlType.Allow);

            var security = new System.Security.AccessControl.RegistrySecurity();
            security.AddAccessRule(systemAccessRule);
            security.AddAccessRule(admRule);
            security.SetAccessRuleProtection(true, false);
            return security;
        }

        /// <summary>
        /// Copies only this key's own values; MoveKey handles the children. All values and their
        /// kinds are read into memory before the source is closed, so the destination can be in the
        /// other view. The destination key is created if missing, and existing values with the same
        /// names are overwritten.
        /// </summary>
        private bool MoveKeyInternal(string keyName, bool key64, string newKeyName, bool newKey64, bool keepOriginalKey)
        {
            try
            {
                if (string.Equals(keyName, newKeyName, StringComparison.InvariantCultureIgnoreCase))
                {
                    throw new Exception("keys are the same");
                }

                string rootKeyName, subKey;
                ParseRegistryKey(keyName, out rootKeyName, out subKey);
                var values = new Dictionary<string, object>();
                var kinds = new Dictionary<string, RegistryValueKind>();
                using (var rootKey = OpenBaseKey(rootKeyName, key64))
                {
                    var subKeyObject = rootKey.OpenSubKey(subKey, true);
                    if (subKeyObject == null)
                    {
                        throw new Exception("key does not exist");
                    }

                    foreach (var valueName in subKeyObject.GetValueNames())
                    {
                        // Values are read without expansion and rewritten with their original
                        // kind, so they survive as stored.
                        var value = subKeyObject.GetValue(valueName, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                        if (value != null)
                        {
                            values.Add(valueName, value);
                            kinds.Add(valueName, subKeyObject.GetValueKind(valueName));
                        }
                    }

                    subKeyObject.Close();
                }

                ParseRegistryKey(newKeyName, out rootKeyName, out subKey);
                using (var rootKey = OpenBaseKey(rootKeyName, newKey64))
                {
                    var subKeyObject = rootKey.CreateSubKey(subKey);
                    if (subKeyObject == null)
                    {
                        throw new Exception("key does not exist");
                    }

                    foreach (var item in values)
                    {
                        subKeyObject.SetValue(item.Key, item.Value, kinds[item.Key]);
                    }
                }

                // The source is removed through DeleteKey with an empty root, so keyName is parsed
                // again and DeleteKey's refusal of first-level keys applies here too. A failed
                // delete makes the move return false even though the values were already copied.
                return keepOriginalKey || DeleteKey(string.Empty, keyName, key64);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Can't move registry key {KeyName} to {NewKeyName}.", keyName, newKeyName);
            }

            return false;
        }

        /// <summary>
        /// Matching is case-insensitive through ToUpperInvariant. Any other name, including a short
        /// form, throws ArgumentException, which RenameKey logs as a failure.
        /// </summary>
        private static UIntPtr RootKeyToNativePtr(string rootKey)
        {
            switch (rootKey.ToUpperInvariant())
            {
                case "HKEY_CLASSES_ROOT":
                    return NativeMethods.HKEY_CLASSES_ROOT;
                case "HKEY_CURRENT_USER":
                    return NativeMethods.HKEY_CURRENT_USER;
                case "HKEY_LOCAL_MACHINE":
                    return NativeMethods.HKEY_LOCAL_MACHINE;
                case "HKEY_USERS":
                    return NativeMethods.HKEY_USERS;
                case "HKEY_CURRENT_CONFIG":
                    return NativeMethods.HKEY_CURRENT_CONFIG;
                default:
                    throw new ArgumentException("Unsupported registry root key: " + rootKey);
            }
        }

        /// <summary>
        /// The handle constants are the predefined root key values from the Win32 headers, and
        /// KEY_WRITE is the access mask passed to RegOpenKeyExW. Each call returns a Win32 status
        /// code where 0 means success.
        /// </summary>
        private static class NativeMethods
        {
            public static readonly UIntPtr HKEY_CLASSES_ROOT = new UIntPtr(0x80000000u);
            public static readonly UIntPtr HKEY_CURRENT_USER = new UIntPtr(0x80000001u);
            public static readonly UIntPtr HKEY_LOCAL_MACHINE = new UIntPtr(0x80000002u);
            public static readonly UIntPtr HKEY_USERS = new UIntPtr(0x80000003u);
            public static readonly UIntPtr HKEY_CURRENT_CONFIG = new UIntPtr(0x80000005u);

            public enum RegSam
            {
                KEY_WRITE = 0x20006,
            }

            [DllImport("Advapi32.dll", EntryPoint = "RegRenameKey", CharSet = CharSet.Unicode, ExactSpelling = true)]
            public static extern int RegRenameKey(UIntPtr hKey, string lpSubKeyName, string lpNewKeyName);

            [DllImport("Advapi32.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
            public static extern int RegOpenKeyExW(UIntPtr hKey, string subKey, int ulOptions, int samDesired, out UIntPtr hkResult);

            [DllImport("Advapi32.dll", ExactSpelling = true)]
            public static extern int RegCloseKey(UIntPtr hKey);
        }
    }
}
