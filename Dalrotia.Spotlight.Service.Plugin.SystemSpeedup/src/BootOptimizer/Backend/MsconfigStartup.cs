/*
 * Reads and changes whether Windows startup entries (Run registry values, startup-folder shortcuts
 * and services) are disabled, in one of two storage styles chosen by the _isWin8OrHigher flag. In
 * the Win8 style the state sits in a 12-byte binary value under StartupApproved, or in a DWORD
 * under the MSConfig services key. In the Win7 style a disabled entry is backed up as a subkey of
 * the MSConfig key, and its Run value is deleted or its shortcut moved into a backup folder. Each
 * public call first runs SetupWin7 or SetupWin8, which store the target key path and registry view
 * in the _keyPath and _wow64 fields. The later helpers then read those fields, so one instance
 * serves one operation at a time.
 */
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.CollectionItems;
using ServiceStack.Text;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Environment = System.Environment;
using FileOptions = Dalrotia.Spotlight.Common.Interface.Backends.FileOptions;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.Backend
{
    [Export]
    public class MsconfigStartup
    {
        /// <summary>
        /// Shared by all instances; IsDisabled logs each lookup and failure through it.
        /// </summary>
        private static readonly Serilog.ILogger Logger = LoggerFactory.GetLogger(typeof(MsconfigStartup));

        /// <summary>
        /// Passed to the shortcut helper when a disabled link's target is resolved; the constructor
        /// starts it at -1.
        /// </summary>
        public int SessionId { get; set; }

        public const string RegCurrentVersionRun = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
        public const string RegStartupApproved = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Explorer\StartupApproved";
        public const string RegMsconfig = @"SOFTWARE\Microsoft\Shared Tools\MSConfig";

        private readonly IFileSystemBackend _fileSystemBackend;
        private readonly IRegistry _registry;
        private readonly IShortcutHelper _shortcutHelper;

        /// <summary>
        /// Registry view flag handed to every _registry call; SetupWin7, SetupWin8 and
        /// GetDisabledItemsList overwrite it, so it reflects the latest setup only.
        /// </summary>
        private bool _wow64;
        /// <summary>
        /// Starts true, so the Win8 style applies until SetIsWin8OrHigher(false) switches the
        /// instance to the Win7 backup-key style.
        /// </summary>
        private bool _isWin8OrHigher = true;
        /// <summary>
        /// Key that the current operation reads or writes, built by SetupWin7 or SetupWin8 and then
        /// used by IsDisabled, the Disable helpers and the Enable methods.
        /// </summary>
        private string _keyPath;

        public void SetIsWin8OrHigher(bool value)
        {
            _isWin8OrHigher = value;
        }

        public MsconfigStartup(IFileSystemBackend fileSystemBackend, IRegistry registry, IShortcutHelper shortcutHelper)
        {
            _fileSystemBackend = fileSystemBackend;
            _registry = registry;
            _shortcutHelper = shortcutHelper;
            SessionId = -1;
        }

        /// <summary>
        /// Always false in Win7 mode, because only the Win8-style approval value is inspected here.
        /// </summary>
        public bool IsEntryDisabled(MsconfigItemInfo itemInfo)
        {
            if (!_isWin8OrHigher)
                return false;

            // Sets _keyPath and _wow64, which IsDisabled relies on.
            SetupWin8(itemInfo);
            return IsDisabled(itemInfo.Name);
        }

        public void EnableEntry(MsconfigItemInfo itemInfo)
        {
            if (_isWin8OrHigher)
            {
                EnableInWin8Style(itemInfo);
            }
            else
            {
                EnableInWin7Style(itemInfo);
            }
        }

        public void DisableEntry(MsconfigItemInfo itemInfo)
        {
            if (_isWin8OrHigher)
            {
                DisableInWin8Style(itemInfo);
            }
            else
            {
                DisableInWin7Style(itemInfo);
            }
        }

        #region Win7

        /// <summary>
        /// Win7 mode only: each subkey of the MSConfig startupreg or startupfolder key is one
        /// disabled entry, filtered by userName. An empty list comes back in Win8 mode, for other
        /// entity types, or when there are no subkeys.
        /// </summary>
        public List<MsconfigItemInfo> GetDisabledItemsList(MscEntityType entityType, string userName)
        {
            var entities = new List<MsconfigItemInfo>();

            if (_isWin8OrHigher)
                return entities;

            string entitiesKeyPath;
            switch (entityType)
            {
                case MscEntityType.Registry:
                    entitiesKeyPath = Path.Combine(Microsoft.Win32.Registry.LocalMachine.Name, RegMsconfig, "startupreg");
                    break;
                case MscEntityType.Link:
                    entitiesKeyPath = Path.Combine(Microsoft.Win32.Registry.LocalMachine.Name, RegMsconfig, "startupfolder");
                    break;
                default:
                    {
                        return entities;
                    }
            }

            // Set here because GetBaseInfo and the Add helpers read the registry through this
            // field.
            _wow64 = Environment.Is64BitOperatingSystem;

            var subKeys = _registry.GetSubKeyNames(string.Empty, entitiesKeyPath, _wow64);
            if (subKeys.Count <= 0)
            {
                return entities;
            }

            foreach (var subKey in subKeys)
            {
                // The full key for this entry is built by plain concatenation because the subkey
                // name is used as stored.
                var entryKey = entitiesKeyPath + @"\" + subKey;

                if (entityType == MscEntityType.Registry)
                {
                    AddRegistryItem(entities, entryKey, userName);
                }
                else
                {
                    AddLinkItem(entities, entryKey, userName);
                }
            }

            return entities;
        }

        /// <summary>
        /// Fills only Name and Command from the entry's "item" and "command" values; the caller
        /// adds the type-specific fields.
        /// </summary>
        private MsconfigItemInfo GetBaseInfo(string entryKey)
        {
            var msconfigItem = new MsconfigItemInfo();
            msconfigItem.Name = (string)_registry.GetValue(entryKey, "item", string.Empty, _wow64);
            msconfigItem.Command = (string)_registry.GetValue(entryKey, "command", string.Empty, _wow64);

            return msconfigItem;
        }

        /// <summary>
        /// Adds the entry only when its hive matches the request. HKEY_USERS entries need a
        /// non-empty userName whose SID resolves, and every other hive needs an empty userName.
        /// Otherwise the item is skipped without error.
        /// </summary>
        private void AddRegistryItem(List<MsconfigItemInfo> items, string entryKey, string userName)
        {
            var msconfigItem = GetBaseInfo(entryKey);

            msconfigItem.EntityType = MscEntityType.Registry;
            msconfigItem.Path = (string)_registry.GetValue(entryKey, "key", string.Empty, _wow64);

            var regRoot = RegistryRoot.GetByAlias((string)_registry.GetValue(entryKey, "hkey", string.Empty, _wow64));
            msconfigItem.RegRootKey = (int)regRoot.Hive;

            if (regRoot == RegistryRoot.Users)
            {
                if (string.IsNullOrEmpty(userName))
                    return;

                var sid = _registry.GetSidByUserName(userName);
                if (string.IsNullOrEmpty(sid))
                    return;

                msconfigItem.UserName = userName;
                // The stored "key" is relative, so the item's Path becomes HKEY_USERS\<sid>\<key>
                // here, and HKEY_LOCAL_MACHINE\<key> in the other branch.
                msconfigItem.Path = Path.Combine(Microsoft.Win32.Registry.Users.Name, sid, msconfigItem.Path);
            }
            else
            {
                if (!string.IsNullOrEmpty(userName))
                    return;

                msconfigItem.UserName = string.Empty;
                msconfigItem.Path = Path.Combine(Microsoft.Win32.Registry.LocalMachine.Name, msconfigItem.Path);
            }
            
            items.Add(msconfigItem);
        }

        private void AddLinkItem(List<MsconfigItemInfo> items, string entryKey, string userName)
        {
            var msconfigItem = GetBaseInfo(entryKey);

            msconfigItem.EntityType = MscEntityType.Link;
            msconfigItem.Path = (string)_registry.GetValue(entryKey, "path", string.Empty, _wow64);

            if (!string.IsNullOrEmpty(userName) &&
                !msconfigItem.Path.ToLower().Contains(@"\" + userName.ToLower() + @"\"))
                return;

            var regRootVal = (string)_registry.GetValue(entryKey, "backupExtension", string.Empty, _wow64);
            // A backupExtension containing "common", such as ".CommonStartup", gives RegRootKey 0;
            // anything else gives 1. DisableLinkItem writes the extension from the same 0/1
            // values.
            msconfigItem.RegRootKey = !regRootVal.ToLower().Contains("common") ? 1 : 0;

            // Common-startup links (0) are returned only when no user was given, and per-user
            // links (1) only when one was.
            if ((msconfigItem.RegRootKey == 0 && !string.IsNullOrEmpty(userName)) ||
                (msconfigItem.RegRootKey == 1 && string.IsNullOrEmpty(userName)))
                return;

            msconfigItem.BackupFile = (string)_registry.GetValue(entryKey, "backup", string.Empty, _wow64);

            items.Add(msconfigItem);
        }

        /// <summary>
        /// Picks the MSConfig backup subkey for the item. Link keys use the shortcut path with "\"
        /// replaced by "^": Command "C:\A\b.lnk" gives ...\startupfolder\C:^A^b.lnk. Other entity
        /// types throw.
        /// </summary>
        private void SetupWin7(MsconfigItemInfo itemInfo)
        {

            switch (itemInfo.EntityType)
            {
                case MscEntityType.Registry:
                    _keyPath = Path.Combine(Microsoft.Win32.Registry.LocalMachine.Name, RegMsconfig, "startupreg", itemInfo.Name);
                    break;
                case MscEntityType.Link:
                    _keyPath = Path.Combine(Microsoft.Win32.Registry.LocalMachine.Name, RegMsconfig, @"startupfolder\") +
                               itemInfo.Command.Replace(@"\", "^");
                    break;
                case MscEntityType.Service:
                    _keyPath = Path.Combine(Microsoft.Win32.Registry.LocalMachine.Name, RegMsconfig, "services", itemInfo.Name);
                    break;
                default:
                    throw new ArgumentOutOfRangeException($"Unsupported {nameof(MscEntityType)}: {itemInfo.EntityType}");
            }

            _wow64 = Environment.Is64BitOperatingSystem;
        }

        private void EnableInWin7Style(MsconfigItemInfo itemInfo)
        {
            SetupWin7(itemInfo);

            // An item with no backup key is treated as already enabled, and nothing changes.
            if (!_registry.ContainsKey(string.Empty, _keyPath, _wow64))
                return;

            switch (itemInfo.EntityType)
            {
                case MscEntityType.Registry:
                    // Writes the saved Command back as a string value named after the item under
                    // its original Run key path.
                    if (!_registry.SetValue(itemInfo.Path, itemInfo.Name, itemInfo.Command, RegistryValueKind.String, _wow64)) throw new Exception("can't restore disabled registry item");
                    break;
                case MscEntityType.Link:
                    // The backup location is read from the key, because the passed item may not
                    // carry it.
                    itemInfo.BackupFile = (string)_registry.GetValue(_keyPath, "backup", string.Empty, _wow64);
                    // If a shortcut already exists at the original path, the backup copy is
                    // deleted instead of being moved over it.
                    if (_fileSystemBackend.FileExists(itemInfo.Command))
                    {
                        _fileSystemBackend.DeleteFile(itemInfo.BackupFile, FileOptions.SystemFile);
                    }
                    else
                    {
                        if (!_fileSystemBackend.MoveFile(itemInfo.BackupFile, itemInfo.Command, false)) throw new Exception("can't restore disabled file");
                    }
                    break;
                case MscEntityType.Service:
                    break;
                default:
                    throw new ArgumentOutOfRangeException($"Unsupported {nameof(MscEntityType)}: {itemInfo.EntityType}");
            }

            // Runs for all three types, so the backup key is removed only after the restore step
            // above has succeeded.
            if (!_registry.DeleteKey(string.Empty, _keyPath, _wow64)) throw new Exception("can't delete msconfig disable info");
        }

        /// <summary>
        /// Writes the backup record under _keyPath, then stamps it with the local time. Any failing
        /// step that is checked throws, and the time values are not written.
        /// </summary>
        private void DisableInWin7Style(MsconfigItemInfo itemInfo)
        {
            SetupWin7(itemInfo);

            switch (itemInfo.EntityType)
            {
                case MscEntityType.Registry:
                    if (!DisableRegistryItem(itemInfo)) throw new Exception("can't update msconfig info");
                    break;
                case MscEntityType.Link:
                    if (!DisableLinkItem(itemInfo)) throw new Exception("can't update msconfig info");
                    break;
                case MscEntityType.Service:

                    // Services store only this DWORD named after the service; no file or Run value
                    // is touched.
                    if (!_registry.SetValue(_keyPath, itemInfo.Name, 2, RegistryValueKind.DWord, _wow64)) throw new Exception("can't update msconfig info");
                    break;
                default:
                    throw new ArgumentOutOfRangeException($"Unsupported {nameof(MscEntityType)}: {itemInfo.EntityType}");
            }

            AddDateTimeInfo(_keyPath);
        }

        /// <summary>
        /// Only the first write is checked; the hkey, inimapping, item and key writes and the final
        /// delete of the live Run value are not. The method returns false only when the command
        /// cannot be saved.
        /// </summary>
        private bool DisableRegistryItem(MsconfigItemInfo itemInfo)
        {
            if (!_registry.SetValue(_keyPath, "command", itemInfo.Command, RegistryValueKind.String, _wow64))
                return false;

            var regRoot = RegistryRoot.GetRoot(itemInfo.RegRootKey);
            _registry.SetValue(_keyPath, "hkey", regRoot.Alias, RegistryValueKind.String, _wow64);
            _registry.SetValue(_keyPath, "inimapping", "0", RegistryValueKind.String, _wow64);
            _registry.SetValue(_keyPath, "item", itemInfo.Name, RegistryValueKind.String, _wow64);

            // On a 64-bit OS, a machine-wide item that is not marked IsWow64 records the
            // Wow6432Node form of the Run path as its key.
            var runKey = _wow64 && !itemInfo.IsWow64 && regRoot == RegistryRoot.LocalMachine
                            ? RegCurrentVersionRun.Replace(@"SOFTWARE\Microsoft", @"SOFTWARE\Wow6432Node\Microsoft")
                            : RegCurrentVersionRun;

            _registry.SetValue(_keyPath, "key", runKey, RegistryValueKind.String, _wow64);
            // The live Run value is deleted last, after its data has been copied into the backup
            // key.
            _registry.DeleteValue(itemInfo.Path, itemInfo.Name, _wow64);

            return true;
        }

        private bool DisableLinkItem(MsconfigItemInfo itemInfo)
        {
            var backupExt = itemInfo.RegRootKey == 0 ? ".CommonStartup" : ".Startup";

            if (!_registry.SetValue(_keyPath, "backupExtension", backupExt, RegistryValueKind.String, _wow64))
                return false;

            _registry.SetValue(_keyPath, "location", FileUtils.GetDirectoryName(itemInfo.Command), RegistryValueKind.String, _wow64);
            var backup = GetLinkBackupPath() + Path.GetFileName(itemInfo.Command) + backupExt;
            _registry.SetValue(_keyPath, "backup", backup, RegistryValueKind.String, _wow64);
            var target = _shortcutHelper.GetTarget(itemInfo.Command, SessionId, out _);
            _registry.SetValue(_keyPath, "command", target, RegistryValueKind.String, _wow64);
            _registry.SetValue(_keyPath, "item", FileUtils.CutFileExtension(itemInfo.Name), RegistryValueKind.String, _wow64);
            _registry.SetValue(_keyPath, "path", itemInfo.Command, RegistryValueKind.String, _wow64);
            // The move is tried only if the backup folder exists or can be created. Its result is
            // not checked, so the method still returns true after the backup values are written.
            if (_fileSystemBackend.DirectoryExists(GetLinkBackupPath()) || _fileSystemBackend.CreateDirectory(GetLinkBackupPath()))
            {
                _fileSystemBackend.MoveFile(itemInfo.Command, backup, true, FileOptions.SystemFile);
            }

            return true;
        }

        #endregion

        #region Win8

        /// <summary>
        /// For a user whose SID resolves, the path becomes
        /// HKEY_USERS\&lt;sid&gt;\...StartupApproved\Run with the default view. Otherwise it is
        /// under HKEY_LOCAL_MACHINE with the OS-bitness view. A machine Run item not marked IsWow64
        /// on a 64-bit OS gets "Run32".
        /// </summary>
        private void SetupWin8(MsconfigItemInfo itemInfo)
        {
            switch (itemInfo.EntityType)
            {
                case MscEntityType.Registry:
                    _keyPath = Path.Combine(RegStartupApproved, "Run");
                    break;
                case MscEntityType.Link:
                    _keyPath = Path.Combine(RegStartupApproved, "StartupFolder");
                    break;
                case MscEntityType.Service:
                    _keyPath = Path.Combine(RegMsconfig, "services");
                    break;
                default:
                    throw new ArgumentOutOfRangeException($"Unsupported {nameof(MscEntityType)}: {itemInfo.EntityType}");
            }

            var forUser = !string.IsNullOrEmpty(itemInfo.UserName);
            // If a UserName was given but no SID is found, the machine-wide branch is used
            // instead.
            var userKeySid = forUser ? _registry.GetSidByUserName(itemInfo.UserName) : string.Empty;
            if (forUser && !string.IsNullOrEmpty(userKeySid))
            {
                _wow64 = false;
                _keyPath = Path.Combine(Microsoft.Win32.Registry.Users.Name, userKeySid, _keyPath);
            }
            else
            {
                _wow64 = Environment.Is64BitOperatingSystem;
                _keyPath = Path.Combine(Microsoft.Win32.Registry.LocalMachine.Name, _keyPath);

                if (_wow64 && itemInfo.EntityType == MscEntityType.Registry && !itemInfo.IsWow64)
                {
                    _keyPath += "32";
                }
            }
        }

        /// <summary>
        /// Services are enabled by deleting their MSConfig subkey. Other items have their 12-byte
        /// approval value overwritten, and the method throws when no such value exists.
        /// </summary>
        private void EnableInWin8Style(MsconfigItemInfo itemInfo)
        {
            SetupWin8(itemInfo);

            if (itemInfo.EntityType == MscEntityType.Service)
            {
                var serviceConfigPath = Path.Combine(RegMsconfig, "services", itemInfo.Name);
                // The path is rebuilt from HKEY_LOCAL_MACHINE rather than taken from _keyPath,
                // though it still uses the view chosen by SetupWin8.
                if (!_registry.DeleteKey(Microsoft.Win32.Registry.LocalMachine.Name, serviceConfigPath, _wow64)) throw new Exception("can't delete msconfig service entry");
                return;
            }

            if (_registry.ContainsValue(_keyPath, itemInfo.Name, _wow64))
            {
                // First byte 2 with the other eleven bytes zero; the zero timestamp bytes are what
                // make IsDisabled report the item as enabled.
                var bytes = new byte[12];
                bytes[0] = 0x2;

                if (!_registry.SetValue(_keyPath, itemInfo.Name, bytes, RegistryValueKind.Binary, _wow64)) throw new Exception("can't change msconfig item startup");
            }
            else
            {
                throw new Exception(@"disabled msconfig item is not found");
            }
        }

        /// <summary>
        /// Returns early if the item already reads as disabled. Otherwise it writes the DWORD for
        /// services, or a 12-byte value whose bytes 4 to 11 hold the current time, for other items.
        /// </summary>
        private void DisableInWin8Style(MsconfigItemInfo itemInfo)
        {
            SetupWin8(itemInfo);

            if (itemInfo.EntityType == MscEntityType.Service)
            {
                // For services the value is read and written inside the per-service subkey, not
                // the shared services key.
                _keyPath = Path.Combine(_keyPath, itemInfo.Name);
            }

            // Link approval values are named by the shortcut's file name ("b.lnk" for
            // "C:\A\b.lnk"); Run entries and services use Name.
            var itemName = itemInfo.EntityType == MscEntityType.Link ? Path.GetFileName(itemInfo.Command) : itemInfo.Name;
            if (IsDisabled(itemName)) return;

            if (itemInfo.EntityType == MscEntityType.Service)
            {
                if (!_registry.SetValue(_keyPath, itemInfo.Name, 0x2, RegistryValueKind.DWord, _wow64)) throw new Exception("can't change msconfig service startup");

                AddDateTimeInfo(_keyPath);
            }
            else
            {
                var bytes = new byte[12];
                bytes[0] = 0x3; // value = 03 for disable

                // Local time as Unix milliseconds, converted to eight bytes and reversed before
                // being copied in.
                var downPart = BitConverter.GetBytes(ServiceStack.Text.DateTimeExtensions.ToUnixTimeMs(DateTime.Now));
                Array.Reverse(downPart);

                for (var i = 0; i < downPart.Length; i++)
                {
                    // Fills bytes 4 to 11, after the four-byte state field that IsDisabled reads
                    // as an Int32.
                    bytes[4 + i] = downPart[i];  // fill down part with timestamp
                }

                if (!_registry.SetValue(_keyPath, itemName, bytes, RegistryValueKind.Binary, _wow64)) throw new Exception("can't change msconfig item startup");
            }
        }

        /// <summary>
        /// Reads the approval value at _keyPath, so SetupWin8 must run first. A missing value or a
        /// non-binary kind reads as enabled. A read failure, such as a value shorter than 12 bytes
        /// that makes ToInt64 throw, is logged and also reads as enabled.
        /// </summary>
        private bool IsDisabled(string itemName)
        {
            var value = _registry.GetValue(_keyPath, itemName, null, _wow64);
            if (value == null)
            {
                Logger.Verbose("Nothing to see here: {KeyPath}\\{ItemName}", _keyPath, itemName);
                return false;
            }
            try
            {
                var type = _registry.GetValueKind(_keyPath, itemName, _wow64);
                if (type != RegistryValueKind.Binary)
                {
                    Logger.Warning("Unexpected registry value kind {ValueKind} for item {ItemName}", type, itemName);
                    return false;
                }

                // disable byte structure - HEX
                // 03 - > disabled by msconfig - 4bytes
                // 00 00 00 - start of actual timestamp from 64bit Windows is timestamp (FileTime?) in ms
                // 00 00 00 - end of timestamp from 64bit Windows is timestamp (FileTime?) in ms

                var binaryArray = ((IEnumerable<byte>)value).ToArray();
                var state = BitConverter.ToInt32(binaryArray, 0);
                var timestamp = BitConverter.ToInt64(binaryArray, 4);
                // The range check keeps FromFileTimeUtc from throwing on negative or oversized
                // values; the converted date is used only in the log line.
                var datetime = timestamp >= 0 && timestamp <= DateTime.MaxValue.ToFileTimeUtc()
                    ? DateTime.FromFileTimeUtc(timestamp)
                    : (DateTime?)null;

                Logger.Verbose("Startup approval state {KeyPath}\\{ItemName}: {State} @ {Timestamp}", _keyPath, itemName, state, datetime);

                // Only bytes 4 to 11 decide the result: any nonzero timestamp means disabled,
                // whatever the state byte holds.
                return timestamp != 0; // 0 => enabled; [123...] => disabled
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Can't check if item {ItemName} is disabled by msconfig, error = {Message}", itemName, ex.Message);
            }

            return false;
        }

        /// <summary>
        /// Writes the current local date and time as six DWORD values under the given key, using
        /// the view in _wow64.
        /// </summary>
        private void AddDateTimeInfo(string keyPath)
        {
            var dateTime = DateTime.Now;
            _registry.SetValue(keyPath, "DAY", dateTime.Day, RegistryValueKind.DWord, _wow64);
            _registry.SetValue(keyPath, "HOUR", dateTime.Hour, RegistryValueKind.DWord, _wow64);
            _registry.SetValue(keyPath, "MINUTE", dateTime.Minute, RegistryValueKind.DWord, _wow64);
            _registry.SetValue(keyPath, "MONTH", dateTime.Month, RegistryValueKind.DWord, _wow64);
            _registry.SetValue(keyPath, "SECOND", dateTime.Second, RegistryValueKind.DWord, _wow64);
            _registry.SetValue(keyPath, "YEAR", dateTime.Year, RegistryValueKind.DWord, _wow64);
        }
        
        #endregion

        /// <summary>
        /// Ends with a separator so that a file name and extension can be appended directly, as
        /// DisableLinkItem does.
        /// </summary>
        private string GetLinkBackupPath()
        {
            return Environment.ExpandEnvironmentVariables(@"%SystemRoot%\pss\");
        }
    }
}
