/*
 * Builds lists of startup entries for a boot optimizer from four sources: startup-folder files,
 * registry Run values, Task Scheduler tasks and Windows services. Each source also contributes
 * delayed copies and, for files and registry, entries that msconfig holds as disabled. Each public
 * Find method gathers one source and turns every entry into an item object carrying current state,
 * recommended state, publisher, validity and icon. FindFileItems and FindRegistryItems first set
 * the session on the user-mode helper and cache that user's name in _currentUserName, which the
 * private search helpers then read. FindServiceItems fills the _serviceDllList cache that
 * ServiceGetImagePath consults.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.CollectionItems;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Serilog;
using Environment = System.Environment;
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.Backend
{
    [Export]
    public class StartupSearchHelper
    {
        private static readonly ILogger Logger = LoggerFactory.GetLogger(typeof (StartupSearchHelper));
        private readonly IFileSystemBackend _fileSystemBackend;
        private readonly IRegistry _registry;
        private readonly IServicesBackend _servicesBackend;
        private readonly IUserModeHelperBackend _userModeHelperBackend;
        private readonly ISchedulerBackend _schedulerBackend;
        private readonly MsconfigStartup _msconfigStartup;
        private readonly IShortcutHelper _shortcutHelper;
        /// <summary>
        /// Maps each svchost-hosted service name to its resolved ServiceDll path; null until
        /// FindServiceItems runs, so earlier ServiceGetImagePath calls fall through to the registry
        /// ImagePath.
        /// </summary>
        private Dictionary<string, string> _serviceDllList;

        /// <summary>
        /// User name of the session being scanned, refreshed only by FindFileItems and
        /// FindRegistryItems; msconfig lookups, HKEY_USERS SID resolution and the UserName of
        /// per-user items all read it, so those private helpers depend on one of these two methods
        /// having run first.
        /// </summary>
        private string _currentUserName = string.Empty;
        /// <summary>
        /// Fallback icon for scheduled tasks whose expanded target file name is empty or
        /// whitespace.
        /// </summary>
        private readonly string _iconFileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Common.Utils.dll");

        public StartupSearchHelper(IFileSystemBackend fileSystemBackend, IRegistry registry, IServicesBackend servicesBackend,
            IUserModeHelperBackend userModeHelperBackend, ISchedulerBackend schedulerBackend,
            MsconfigStartup msconfigStartup, IShortcutHelper shortcutHelper)
        { 
            _fileSystemBackend = fileSystemBackend;
            _registry = registry;
            _servicesBackend = servicesBackend;
            _userModeHelperBackend = userModeHelperBackend;
            _schedulerBackend = schedulerBackend;
            _msconfigStartup = msconfigStartup;
            _shortcutHelper = shortcutHelper;
            // Copies the helper's current session into the msconfig reader and follows later
            // session changes through the event, so disabled-entry lookups always read the same
            // session the helper is pointed at.
            _msconfigStartup.SessionId = _userModeHelperBackend.SessionId;
            _userModeHelperBackend.SessionChanged += id => _msconfigStartup.SessionId = id;
        }

        /// <summary>
        /// Case-insensitive substring test against a fixed vendor string; null or whitespace input
        /// is never blacklisted. Callers use it to drop items by name, path or command.
        /// </summary>
        public static bool IsBlacklisted(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            return value.IndexOf("dalrotia", StringComparison.InvariantCultureIgnoreCase) >= 0;
        }

        /// <summary>
        /// Marks a value as system when it contains "microsoft" in any case; ServiceSearchEntries
        /// applies it to the file publisher, and empty publishers count as non-system.
        /// </summary>
        public static bool IsSystem(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            return value.IndexOf("microsoft", StringComparison.InvariantCultureIgnoreCase) >= 0;
        }

        /// <summary>
        /// Rewrites the two Program Files variables before the general expansion so a 64-bit caller
        /// gets the native folder. Example: with is64Bit true, "%ProgramFiles%\App\a.exe" has the
        /// token replaced by the helper's expansion of "%ProgramW6432%", and then
        /// Environment.ExpandEnvironmentVariables expands whatever variables remain. Any exception
        /// is logged and the input, as rewritten so far, is returned.
        /// </summary>
        public string ResolveEnvVar(string value, bool is64Bit)
        {
            try
            {
                var expandedEvs = new List<Tuple<string, string, string>>();
                // Each tuple holds the token to replace, the 32-bit source expression and the
                // 64-bit source expression; Item2 or Item3 is chosen by is64Bit.
                expandedEvs.Add(Tuple.Create("%ProgramFiles%", @"%ProgramFiles%", @"%ProgramW6432%"));
                expandedEvs.Add(Tuple.Create("%CommonProgramFiles%", @"%ProgramFiles%\Common Files", @"%ProgramW6432%\Common Files"));
                foreach (var evTuple in expandedEvs)
                {
                    var evKey = is64Bit ? evTuple.Item3 : evTuple.Item2;
                    // The expansion goes through the user-mode helper, so it uses that helper's
                    // environment rather than the current process's.
                    var evValue = _userModeHelperBackend.ExpandEnvironmentVariables(evKey);
                    var newValue = Replace(value, evTuple.Item1, evValue, StringComparison.InvariantCultureIgnoreCase);
                    Logger.Verbose("Resolve: {Value} 64bit: {Is64Bit} expand: {Item1} mapped: {M} expanded {Ev} -> {NValue}", value, is64Bit, evTuple.Item1, evKey, evValue, newValue);
                    value = newValue;
                }
                // Expands every remaining variable with the process environment; only the tokens
                // handled in the loop above take their values from the user-mode helper.
                return Environment.ExpandEnvironmentVariables(value);
            }
            catch (Exception e)
            {
                Logger.Debug("Failed to resolve env vars for {Value}", value);
                Logger.Error("Cannot resolve environment variables: {Message}", e.Message);
                return value;
            }
        }

        /// <summary>
        /// Case-aware replace-all that restarts the search at index 0 after each substitution. A
        /// null newValue becomes empty. Null or empty input, or a replacement equal to the old
        /// value under the comparison, returns the string unchanged; without that equality check
        /// the loop would find the same text forever.
        /// </summary>
        private string Replace(string str, string oldValue, string newValue, StringComparison comparisonType)
        {
            newValue = newValue ?? string.Empty;
            if (string.IsNullOrEmpty(str) || string.IsNullOrEmpty(oldValue) || oldValue.Equals(newValue, comparisonType))
            {
                return str;
            }

            int start;
            while ((start = str.IndexOf(oldValue, 0, comparisonType)) != -1)
            {
                str = str.Remove(start, oldValue.Length).Insert(start, newValue);
            }

            return str;
        }

        /// <summary>
        /// Existence test for a resolved target, which gives IsValid on file items; the true flag
        /// is passed straight to FileExistsEnv.
        /// </summary>
        public bool FileIsValidItem(string fileName)
        {
            var found = _fileSystemBackend.FileExistsEnv(fileName, true);
            Logger.Verbose("Item exists: {Exists} @ {FileName}", found, fileName);
            return found;
        }

        /// <summary>
        /// Runs six folder scans in a fixed order: all-users startup, its delay folder and its
        /// msconfig-disabled links, then the same three for the current user. No deduplication is
        /// done, so an item present in more than one source appears once per source.
        /// </summary>
        public List<IFileStartupItem> FindFileItems(int sessionId)
        {
            if (_userModeHelperBackend == null)
            {
                Logger.Error("can't scan for file boot items: UserModeHelperBackend is null");
                return new List<IFileStartupItem>();
            }
            // Must happen before the user name is read and before any search, because the
            // shell-folder paths, environment expansion and the msconfig session all follow this
            // session.
            _userModeHelperBackend.SessionId = sessionId;

            _currentUserName = _userModeHelperBackend.GetUserName();

            var list = new List<IFileStartupItem>();
            // Common startup folder
            list.AddRange(SearchFileSpecialFolder(Environment.SpecialFolder.CommonStartup));
            // Delayed Common startup folder
            list.AddRange(SearchFileSpeedupFolder("Delay Load for ALL", BootStoreItemState.Delayed, false));
            // Missing common startup items also stored in MSConfig
            list.AddRange(FileSearchDisabledMsConfigEntries(false));
            // Current user startup folder
            list.AddRange(SearchFileSpecialFolder(Environment.SpecialFolder.Startup));
            // Delayed Current user startup folder
            list.AddRange(SearchFileSpeedupFolder("Delay Load for Current", BootStoreItemState.Delayed, true));
            // Missing current user startup items also stored in MSConfig
            list.AddRange(FileSearchDisabledMsConfigEntries(true));
            return list;
        }

        /// <summary>
        /// Resolves a .lnk target on a separate STA thread, waiting at most 10 seconds. On failure
        /// or timeout the captured copies keep whatever values they hold when the wait ends, and
        /// the result goes through ResolveEnvVar using the OS bitness.
        /// </summary>
        private string FileGetShortcutItemTarget(string shortcutPath, ref string arguments)
        {
            var paramsShortcutPath = shortcutPath;
            var paramsArguments = arguments;
            try
            {
                // Locals captured by the lambda carry the target and arguments out of the worker
                // thread, because ref parameters cannot be used inside a lambda.
                var thread = new System.Threading.Thread(() =>
                {
                    try
                    {
                        paramsShortcutPath = _shortcutHelper.GetTarget(paramsShortcutPath, _userModeHelperBackend.SessionId, out paramsArguments);
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, "Cannot get shortcut target for {ShortcutPath}: {Message}", shortcutPath, e.Message);
                    }
                });
                thread.SetApartmentState(System.Threading.ApartmentState.STA);
                thread.Start();
                thread.Join(TimeSpan.FromSeconds(10));
            }
            catch (Exception e)
            {
                Logger.Error(e, "Cannot get shortcut target for {ShortcutPath}: {Message}", shortcutPath, e.Message);
            }

            arguments = paramsArguments;
            return ResolveEnvVar(paramsShortcutPath, Environment.Is64BitOperatingSystem);
        }

        /// <summary>
        /// Only .lnk files are resolved; any other file, or a link that yields an empty target,
        /// returns its own path. arguments is changed only on the link path.
        /// </summary>
        private string FileGetItemTarget(string fileName, ref string arguments)
        {
            if (fileName.EndsWith(".lnk", StringComparison.InvariantCultureIgnoreCase))
            {
                var shellTarget = FileGetShortcutItemTarget(fileName, ref arguments);
                if (!string.IsNullOrEmpty(shellTarget))
                {
                    return shellTarget;
                }

                return fileName;
            }

            return fileName;
        }

        /// <summary>
        /// An item counts as disabled when its source state is already Disabled, or when
        /// checkMsconfig is set and msconfig lists the link by file name for this user. An empty
        /// user name addresses all-users entries.
        /// </summary>
        private bool FileIsDisabled(BootStoreItemState currentState, bool checkMsconfig, string fileName, bool forCurrentUser)
        {
            return currentState == BootStoreItemState.Disabled || (checkMsconfig && _msconfigStartup.IsEntryDisabled(new MsconfigItemInfo
            {
                EntityType = MscEntityType.Link,
                Name = fileName,
                UserName = forCurrentUser ? _currentUserName : string.Empty,
                IsWow64 = false,
            }));
        }

        /// <summary>
        /// Lists every file under the folder recursively and turns each one into an item; files
        /// rejected by CreateFileStartupItem are skipped. An empty result returns a new empty list.
        /// </summary>
        private List<IFileStartupItem> SearchFileCustomFolder(string location, BootStoreItemState currentState, bool forCurrentUser, bool checkDisabled, bool checkBlacklisted)
        {
            Logger.Debug("Searching for startup file items in \"{Location}\"...", location);
            var fileInfo = _fileSystemBackend.GetFiles(location, "*", SearchOption.AllDirectories);
            if (!fileInfo.Any())
            {
                return new List<IFileStartupItem>();
            }

            var items = new List<IFileStartupItem>(fileInfo.Length);
            foreach (var item in fileInfo)
            {
                var startupItem = CreateFileStartupItem(item, location, currentState, forCurrentUser, checkDisabled, checkBlacklisted);
                if (startupItem != null) items.Add(startupItem);
            }
            Logger.Verbose("Done searching for startup file items in \"{Location}\"...", location);
            return items;
        }

        /// <summary>
        /// Returns null for desktop.ini, and for blacklisted links when checkBlacklisted is set.
        /// The blacklist is checked twice: once on the link's own path before resolving it, and
        /// again on the resolved target.
        /// </summary>
        private IFileStartupItem CreateFileStartupItem(IFileInfo fileItem, string location, BootStoreItemState currentState, bool forCurrentUser, bool checkDisabled, bool checkBlacklisted)
        {
            var title = fileItem.Name;

            if (title?.Equals("desktop.ini", StringComparison.InvariantCultureIgnoreCase) == true ||
                (checkBlacklisted && IsBlacklisted(fileItem.FullName)))
            {
                return null;
            }

            // Drops the extension for display, so "Tool.lnk" is titled "Tool".
            title = Path.ChangeExtension(title, null);

            var arguments = string.Empty;
            var itemTarget = FileGetItemTarget(fileItem.FullName, ref arguments);

            var publisher = _fileSystemBackend.GetFilePublisher(itemTarget);

            var itemIsDisabled = FileIsDisabled(currentState, checkDisabled, fileItem.Name, forCurrentUser);

            var isValid = FileIsValidItem(itemTarget);

            // An msconfig-disabled entry overrides the state passed in by the caller; otherwise
            // the folder's state is kept.
            var state = itemIsDisabled ? BootStoreItemState.Disabled : currentState;

            if (checkBlacklisted && IsBlacklisted(itemTarget))
            {
                return null;
            }

            // ItemFileName always points into the real startup folder, even for files found in a
            // delay folder. BackupFile holds the delay-folder copy only when the scanned location
            // ends with one of the two delay folder names. When the target is missing, both icon
            // and target fall back to the link file itself.
            return new FileStartupItem
            {
                Title = title,
                Publisher = string.IsNullOrEmpty(publisher) ? "STR_UNKNOWN" : publisher,
                IsValid = isValid,
                IsSystem = false,
                CurrentState = state,
                RecommendedState = itemIsDisabled ? BootStoreItemState.Disabled : BootStoreItemState.Delayed,
                IconFileName = isValid ? itemTarget : fileItem.FullName,
                ItemFileName = Path.Combine(forCurrentUser
                    ? _userModeHelperBackend.GetShlVar(Environment.SpecialFolder.Startup)
                    : _userModeHelperBackend.GetShlVar(Environment.SpecialFolder.CommonStartup), fileItem.Name),
                TargetFileName = isValid ? itemTarget : fileItem.FullName,
                BackupFile =
                    (location.EndsWith("Delay Load for ALL", StringComparison.InvariantCultureIgnoreCase) ||
                     location.EndsWith("Delay Load for Current", StringComparison.InvariantCultureIgnoreCase))
                        ? fileItem.FullName
                        : string.Empty,
                CmdArgs = arguments,
                UserName = forCurrentUser ? _currentUserName : string.Empty
            };
        }

        /// <summary>
        /// Turns msconfig's disabled link entries into items that are always Disabled, both current
        /// and recommended. Commands are resolved with the 32-bit mapping, and entries with a null
        /// command or a blacklisted name or command are skipped.
        /// </summary>
        private List<IFileStartupItem> FileSearchDisabledMsConfigEntries(bool forCurrentUser)
        {
            var userName = forCurrentUser ? _currentUserName : string.Empty;
            var disabledMsItems = _msconfigStartup.GetDisabledItemsList(MscEntityType.Link, userName);

            if (!disabledMsItems.Any())
            {
                return new List<IFileStartupItem>();
            }

            var items = new List<IFileStartupItem>(disabledMsItems.Count);

            foreach (var msItem in disabledMsItems)
            {
                if (msItem.Command == null)
                {
                    continue;
                }

                var commandTarget = ResolveEnvVar(msItem.Command, false);
                if (IsBlacklisted(msItem.Name) || IsBlacklisted(commandTarget))
                {
                    continue;
                }

                // The executable path is pulled out of the command line and used for the icon, the
                // publisher and the existence check, while TargetFileName keeps the raw command.
                var iconFile = FileUtils.GetCmdTarget(commandTarget);
                var commandTargetPublisher = _fileSystemBackend.GetFilePublisher(iconFile);

                var commandIsValid = _fileSystemBackend.FileExistsEnv(iconFile, true);

                Logger.Verbose("Found startup msconfig item \"{Name}\"", msItem.Name);

                items.Add(new FileStartupItem
                {
                    Title = msItem.Name,
                    Publisher = string.IsNullOrEmpty(commandTargetPublisher) ? "STR_UNKNOWN" : commandTargetPublisher,
                    IsValid = commandIsValid,
                    IsSystem = false,
                    CurrentState = BootStoreItemState.Disabled,
                    RecommendedState = BootStoreItemState.Disabled,
                    IconFileName = iconFile,
                    ItemFileName = msItem.Path,
                    BackupFile = msItem.BackupFile,
                    TargetFileName = msItem.Command,
                    CmdArgs = string.Empty,
                    UserName = forCurrentUser ? _currentUserName : string.Empty,
                });
            }
            return items;
        }

        /// <summary>
        /// Scans a shell startup folder as Enabled, with both msconfig and blacklist checks. Only
        /// SpecialFolder.Startup counts as per-user; any other folder is treated as all-users.
        /// </summary>
        private List<IFileStartupItem> SearchFileSpecialFolder(Environment.SpecialFolder folder)
        {
            return SearchFileCustomFolder(_userModeHelperBackend.GetShlVar(folder), BootStoreItemState.Enabled,
                (folder == Environment.SpecialFolder.Startup), true, true);
        }

        /// <summary>
        /// Scans a delay folder under app data, expanded through the helper for the current user
        /// and through the process environment for all users. Msconfig and blacklist checks are
        /// both turned off here.
        /// </summary>
        private List<IFileStartupItem> SearchFileSpeedupFolder(string folder, BootStoreItemState state, bool currentUser)
        {
            var appData = currentUser
                ? _userModeHelperBackend.ExpandEnvironmentVariables(BootOptimizerDefinitions.GetAppData(true))
                : Environment.ExpandEnvironmentVariables(BootOptimizerDefinitions.GetAppData(false));
            return SearchFileCustomFolder(Path.Combine(appData, folder), state, currentUser, false, false);
        }

        /// <summary>
        /// Scans Run keys and their delayed subkeys for the machine and the session user, plus
        /// msconfig-disabled registry entries. On a 64-bit OS it also scans the machine keys with
        /// the 64-bit flag. The per-user keys are read only with the flag off.
        /// </summary>
        public List<IRegistryStartupItem> FindRegistryItems(int sessionId)
        {
            if (_userModeHelperBackend == null)
            {
                Logger.Error("can't scan for registry boot items: UserModeHelperBackend is null");
                return new List<IRegistryStartupItem>();
            }
            _userModeHelperBackend.SessionId = sessionId;

            _currentUserName = _userModeHelperBackend.GetUserName();

            var list = new List<IRegistryStartupItem>();
            list.AddRange(RegistrySearchRunEntries(RegistryHive.LocalMachine, false));
            list.AddRange(RegistrySearchDelayedEntries(RegistryHive.LocalMachine, false));
            list.AddRange(RegistrySearchDisabledMsConfigEntries(false));
            list.AddRange(RegistrySearchRunEntries(RegistryHive.CurrentUser, false));
            list.AddRange(RegistrySearchDelayedEntries(RegistryHive.CurrentUser, false));
            list.AddRange(RegistrySearchDisabledMsConfigEntries(true));
            if (Environment.Is64BitOperatingSystem)
            {
                list.AddRange(RegistrySearchRunEntries(RegistryHive.LocalMachine, true));
                list.AddRange(RegistrySearchDelayedEntries(RegistryHive.LocalMachine, true));
            }

            return list;
        }

        /// <summary>
        /// Maps CurrentUser to HKEY_USERS\&lt;SID of the session user&gt; instead of the calling
        /// process's own HKEY_CURRENT_USER. When no SID is found it falls back to S-1-0. Other
        /// hives take their root name from RegistryRoot.
        /// </summary>
        private string GetRootName(RegistryHive hive)
        {
            if (hive == RegistryHive.CurrentUser)
            {
                var sid = _registry.GetSidByUserName(_currentUserName);
                if (string.IsNullOrEmpty(sid))
                {
                    Logger.Error("No valid user sid found to expand current user hive, using null sid instead");
                    sid = @"S-1-0";
                }
                return Path.Combine(@"HKEY_USERS", sid);
            }
            return RegistryRoot.GetRoot((int)hive).Name;
        }

        /// <summary>
        /// Same rule as FileIsDisabled for registry values: machine entries use an empty user name,
        /// and the WOW64 flag follows the view that was scanned.
        /// </summary>
        private bool RegistryIsDisabled(BootStoreItemState currentState, bool checkMsconfig, string fileName, RegistryHive hive,
            bool is64Bit)
        {
            return currentState == BootStoreItemState.Disabled || (checkMsconfig && _msconfigStartup.IsEntryDisabled(new MsconfigItemInfo
            {
                EntityType = MscEntityType.Registry,
                Name = fileName,
                UserName = (hive == RegistryHive.LocalMachine) ? string.Empty : _currentUserName,
                IsWow64 = is64Bit
            }));
        }

        /// <summary>
        /// Reads each non-empty value name under the key; values that are not strings are skipped.
        /// Each command is expanded, optionally blacklist-filtered, reduced to its executable for
        /// the publisher and validity checks, and emitted with the raw value kept in Value.
        /// </summary>
        private List<IRegistryStartupItem> RegistrySearchCustomEntries(RegistryHive hive, string subKey, bool is64Bit, BootStoreItemState currentState, bool checkBlacklisted, bool checkDisabled)
        {
            // Path.Combine joins the root name and the subkey with a backslash, for example
            // "HKEY_USERS\S-1-0" plus "SOFTWARE\...\Run".
            var runKey = Path.Combine(GetRootName(hive), subKey);
            Logger.Debug("Searching for registry startup items in {RunKey}...", runKey);
            var valueNames = _registry.GetValueNames(string.Empty, runKey, is64Bit);
            var items = new List<IRegistryStartupItem>(valueNames.Count);
            foreach (var valueName in valueNames.Where(name => !string.IsNullOrEmpty(name)))
            {
                var rawValue = _registry.GetValue(runKey, valueName, null, is64Bit) as string;
                if (rawValue == null)
                {
                    continue;
                }

                var commandTarget = ResolveEnvVar(rawValue, is64Bit);
                Logger.Verbose("Value: {ValueName}: {RawValue} expand: {Value}", valueName, rawValue, commandTarget);

                if (checkBlacklisted && (IsBlacklisted(valueName) || IsBlacklisted(commandTarget)))
                {
                    continue;
                }

                var iconFile = FileUtils.GetCmdTarget(commandTarget);
                var commandTargetPublisher = _fileSystemBackend.GetFilePublisher(iconFile);

                var commandIsValid = _fileSystemBackend.FileExistsEnv(iconFile, true);

                var itemDisabled = RegistryIsDisabled(currentState, checkDisabled, valueName, hive, is64Bit);

                var state = itemDisabled ? BootStoreItemState.Disabled : currentState;

                Logger.Verbose("Found startup registry item \"{ValueName}\" @ \"{ItemTarget}\" valid: {ItemValid}", valueName, iconFile, commandIsValid);

                items.Add(new RegistryStartupItem
                {
                    Title = valueName,
                    Publisher = string.IsNullOrEmpty(commandTargetPublisher) ? "STR_UNKNOWN" : commandTargetPublisher,
                    IsValid = commandIsValid,
                    IsSystem = false,
                    CurrentState = state,
                    RecommendedState = itemDisabled ? BootStoreItemState.Disabled : BootStoreItemState.Delayed,
                    IconFileName = iconFile,
                    Key = RemoveSpecialKeys(runKey.TrimEnd('\\')),
                    Value = rawValue,
                    UserName = (hive == RegistryHive.LocalMachine) ? string.Empty : _currentUserName,
                    IsWow64 = is64Bit
                });
            }

            return items;
        }

        /// <summary>
        /// Strips the final path segment when the key ends with the delayed subkey name
        /// (case-sensitive) and contains a backslash. For example "...\Run\&lt;delayed&gt;" becomes
        /// "...\Run"; any other key is returned unchanged.
        /// </summary>
        private string RemoveSpecialKeys(string keyName)
        {
            if (!string.IsNullOrWhiteSpace(keyName) && keyName.EndsWith(BootOptimizerDefinitions.RegistryOptimizerDelayed) &&
                keyName.Contains('\\'))
            {
                return keyName.Substring(0, keyName.LastIndexOf('\\'));
            }
            return keyName;
        }

        private List<IRegistryStartupItem> RegistrySearchRunEntries(RegistryHive hive, bool is64Bit)
        {
            return RegistrySearchCustomEntries(
                       hive,
                       @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run",
                       is64Bit,
                       BootStoreItemState.Enabled,
                       true,
                       true);
        }

        /// <summary>
        /// Delayed entries come from a subkey under Run and skip both the blacklist and msconfig
        /// checks.
        /// </summary>
        private List<IRegistryStartupItem> RegistrySearchDelayedEntries(RegistryHive hive, bool is64Bit)
        {
            var subKey = Path.Combine(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", BootOptimizerDefinitions.RegistryOptimizerDelayed);
            return RegistrySearchCustomEntries(hive, subKey, is64Bit, BootStoreItemState.Delayed, false, false);
        }

        /// <summary>
        /// Registry version of the msconfig import. Every item is Disabled, and the WOW64 flag is
        /// inferred from the stored path: on a 64-bit OS it is set only for paths under
        /// HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft.
        /// </summary>
        private List<IRegistryStartupItem> RegistrySearchDisabledMsConfigEntries(bool forCurrentUser)
        {
            var userName = forCurrentUser ? _currentUserName : string.Empty;
            var disabledMsItems = _msconfigStartup.GetDisabledItemsList(MscEntityType.Registry, userName);

            if (disabledMsItems == null || !disabledMsItems.Any())
            {
                return new List<IRegistryStartupItem>();
            }

            var items = new List<IRegistryStartupItem>(disabledMsItems.Count);

            foreach (var msItem in disabledMsItems)
            {
                if (msItem.Command == null)
                {
                    continue;
                }

                var commandTarget = ResolveEnvVar(msItem.Command, false);
                if (IsBlacklisted(msItem.Name) || IsBlacklisted(commandTarget))
                {
                    continue;
                }

                var iconFile = FileUtils.GetCmdTarget(commandTarget);
                var commandTargetPublisher = _fileSystemBackend.GetFilePublisher(iconFile);

                var commandIsValid = _fileSystemBackend.FileExistsEnv(iconFile, true);

                var is64Bit = Environment.Is64BitOperatingSystem &&
                    msItem.Path.StartsWith(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft", StringComparison.InvariantCultureIgnoreCase);

                // The key is rebuilt from the user flag rather than taken from msItem.Path. The
                // SID lookup uses the entry's own user name, while the item's UserName uses the
                // session user.
                var itemKey = GetItemKey(forCurrentUser, msItem.UserName);

                Logger.Verbose("Found startup msconfig item \"{Name}\"", msItem.Name);

                items.Add(new RegistryStartupItem
                {
                    Title = msItem.Name,
                    Publisher = string.IsNullOrEmpty(commandTargetPublisher) ? "STR_UNKNOWN" : commandTargetPublisher,
                    IsValid = commandIsValid,
                    IsSystem = false,
                    CurrentState = BootStoreItemState.Disabled,
                    RecommendedState = BootStoreItemState.Disabled,
                    IconFileName = iconFile,
                    Key = itemKey,
                    Value = msItem.Command,
                    UserName = forCurrentUser ? _currentUserName : string.Empty,
                    IsWow64 = is64Bit,
                });
            }
            return items;
        }

        /// <summary>
        /// Builds the Run key path for either HKEY_USERS\&lt;SID&gt; or HKEY_LOCAL_MACHINE, falling
        /// back to the S-1-0 SID when the lookup returns nothing.
        /// </summary>
        private string GetItemKey(bool currentUser, string userName)
        {
            if (currentUser)
            {
                var sid = _registry.GetSidByUserName(userName);
                if (string.IsNullOrEmpty(sid))
                {
                    Logger.Error("No valid user sid found to get item key, using null sid instead");
                    sid = @"S-1-0";
                }
                return Path.Combine(Microsoft.Win32.Registry.Users.Name, sid, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run");
            }
            return Path.Combine(Microsoft.Win32.Registry.LocalMachine.Name, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run");
        }

        /// <summary>
        /// Converts every supported scheduled task into an item. The outer catch keeps an empty or
        /// partial list when enumeration fails, and the inner catch drops only the task that
        /// failed, for example one whose Publisher is null, which makes ToLower throw.
        /// </summary>
        public List<ISchedulerStartupItem> FindSchedulerItems()
        {
            var list = new List<ISchedulerStartupItem>();
            try
            {
                var enabledTasks = _schedulerBackend.GetAllTasks();

                foreach (var task in enabledTasks)
                {
                    try
                    {
                        // Filters out unsupported tasks and tasks whose publisher contains the
                        // blacklisted vendor string, matching IsBlacklisted in spirit.
                        if (!task.IsSupported || task.Publisher.ToLower().Contains(@"dalrotia"))
                        {
                            Logger.Verbose("Skipping scheduled task {Name}", task.Name);
                            continue;
                        }

                        var targetFile = _userModeHelperBackend.ExpandEnvironmentVariables(task.TargetFileName);

                        Logger.Verbose("Creating new startup item for task {Name}", task.Name);

                        list.Add(new SchedulerStartupItem
                        {
                            Title = task.Name,
                            Publisher = task.Publisher,
                            Description = task.Description ?? string.Empty,
                            IconFileName =
                                string.IsNullOrWhiteSpace(targetFile) ? _iconFileName : targetFile,
                            CurrentState = ToBootStoreItemState(task.CurrentState),
                            RecommendedState = SchedulerGetRecommendedState(task),
                            IsSystem = task.IsSystem,
                            IsValid = SchedulerGetIsValid(task),
                            Path = task.Path,
                            TargetFileName = targetFile,
                            TargetArgs = task.TargetArgs,
                            SystemRestore = task.Xml ?? string.Empty,
                        });
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e, "Error getting details for scheduler entry: {Message}", e.Message);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Error getting scheduler entries: {Message}", e.Message);
            }
            return list;
        }

        /// <summary>
        /// Counts boot and logon triggers as startup triggers. Event triggers count only when the
        /// subscription text contains "User32" and one of three EventID substrings. Any other
        /// trigger type returns false.
        /// </summary>
        public static bool TriggerIsStartupType(Trigger trigger)
        {
            switch (trigger.TriggerType)
            {
                case TaskTriggerType.Event:
                    var eventTrigger = trigger as EventTrigger;
                    if (eventTrigger != null && eventTrigger.Subscription.Contains("User32"))
                    {
                        if (eventTrigger.Subscription.Contains("EventID=12") ||
                            eventTrigger.Subscription.Contains("EventID=6005") ||
                            eventTrigger.Subscription.Contains("EventID=6013"))
                        {
                            return true;
                        }
                    }
                    break;
                case TaskTriggerType.Boot:
                case TaskTriggerType.Logon:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Disabled tasks stay disabled, system tasks keep their current state, and every other
        /// task is recommended for delay.
        /// </summary>
        private BootStoreItemState SchedulerGetRecommendedState(IScheduledTask task)
        {
            if (task.CurrentState == ScheduledTaskState.Disabled)
            {
                return BootStoreItemState.Disabled;
            }

            return task.IsSystem ? ToBootStoreItemState(task.CurrentState) : BootStoreItemState.Delayed;
        }

        /// <summary>
        /// A task with no actions is treated as valid. Otherwise it is valid when any Execute
        /// action's file exists, or when it has any COM handler, e-mail or message action, since
        /// these have no file to check.
        /// </summary>
        private bool SchedulerGetIsValid(IScheduledTask task)
        {
            if (task == null)
            {
                return false;
            }

            if (task.Definition?.Actions == null || task.Definition.Actions.Count == 0)
            {
                return true;
            }

            var valid = false;
            foreach (var a in task.Definition.Actions.Where(a => a.ActionType == TaskActionType.Execute))
            {
                // Quotes are trimmed before combining. Example: WorkingDirectory "C:\Tools" and
                // Path "\"app.exe\"" give "C:\Tools\app.exe"; a rooted Path makes Path.Combine
                // ignore the directory.
                var target = (a as ExecAction)?.Path ?? string.Empty;
                target = target.Trim('"');
                if (!string.IsNullOrWhiteSpace((a as ExecAction)?.WorkingDirectory))
                {
                    target = Path.Combine((a as ExecAction).WorkingDirectory, target);
                }
                target = FileUtils.GetFullFileName(target);
                target = _userModeHelperBackend.ExpandEnvironmentVariables(target);
                valid = valid || _fileSystemBackend.FileExistsEnv(target, true);
            }

            var hasComHandlerAction = task.Definition.Actions.Any(a => a.ActionType == TaskActionType.ComHandler);
            var hasSendEmailAction = task.Definition.Actions.Any(a => a.ActionType == TaskActionType.SendEmail);
            var hasShowMessageAction = task.Definition.Actions.Any(a => a.ActionType == TaskActionType.ShowMessage);

            return valid || hasComHandlerAction || hasSendEmailAction || hasShowMessageAction;
        }

        /// <summary>
        /// Plain numeric cast, so each task state maps to the BootStoreItemState with the same
        /// underlying value; the two enums must keep matching numbers.
        /// </summary>
        private static BootStoreItemState ToBootStoreItemState(ScheduledTaskState state)
        {
            return (BootStoreItemState)state;
        }

        /// <summary>
        /// Returns names of service subkeys whose Type is at least 0x10 and whose Start is 2 or 3,
        /// which are the values of ServiceStartMode.Automatic and Manual. A missing Type defaults
        /// to 0 and a missing Start defaults to -1, so both are excluded.
        /// </summary>
        public List<string> ServiceQuickSearch(bool wow64 = false)
        {
            return
                _registry.GetSubKeyNames(string.Empty,
                @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services",
                wow64).Where(
                    e =>
                    {
                        var found = false;
                        int start;
                        if (!string.IsNullOrWhiteSpace(e))
                        {
                            var serviceType = Convert.ToInt32(_registry.GetValue(Path.Combine(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services", e),
                                    "Type", 0, wow64));
                            // kernel driver and filesystem driver are not allowed
                            if (serviceType >= 0x10)
                            {
                                start = Convert.ToInt32(_registry.GetValue(Path.Combine(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services", e),
                                        "Start", -1, wow64));
                                if (start == 2 || start == 3)
                                {
                                    found = true;
                                }
                            }
                        }

                        return found;
                    }).ToList();
        }

        /// <summary>
        /// Returns the cached ServiceDll path for svchost-hosted services instead of the shared
        /// host executable. Otherwise it reads ImagePath from the 64-bit view and, when that is
        /// empty and checkBackup is set, from the backup services key.
        /// </summary>
        public string ServiceGetImagePath(string serviceName, bool checkBackup = false)
        {
            if (_serviceDllList != null && _serviceDllList.ContainsKey(serviceName))
            {
                return _serviceDllList[serviceName];
            }
            var toRet = _registry.GetValue(Path.Combine(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services", serviceName),
                                 "ImagePath", string.Empty, true) as string;
            if (string.IsNullOrEmpty(toRet) && checkBackup)
            {
                toRet = _registry.GetValue(Path.Combine(BootOptimizerDefinitions.RegistryKeyServicesBackup, serviceName),
                                 "ImagePath", string.Empty, false) as string;
            }

            return ResolveEnvVar(toRet, Environment.Is64BitOperatingSystem);
        }

        /// <summary>
        /// Check a service executable for existence
        /// </summary>
        /// <param name="fileName">Filename to check</param>
        /// <returns>True if file exists</returns>
        public bool ServiceIsValidItem(string fileName)
        {
            var found = _fileSystemBackend.FileExistsEnv(fileName, true);
            if (!found && !string.IsNullOrWhiteSpace(fileName) && !Path.HasExtension(fileName))
            {
                fileName += ".exe";
                found = _fileSystemBackend.FileExistsEnv(fileName, true);
            }
            return found;
        }

        /// <summary>
        /// Order matters: the DLL cache and the shadow suffix must be set before
        /// ServiceSearchEntries, which resolves image paths through the cache and reads services
        /// through the backend.
        /// </summary>
        public List<IServiceStartupItem> FindServiceItems(int sessionId)
        {
            _serviceDllList = ServiceLoadServiceDllList();
            _servicesBackend.ShadowSuffix = ServiceGetShadowSuffix();
            var list = new List<IServiceStartupItem>();
            list.AddRange(ServiceSearchEntries());
            return list;
        }

        /// <summary>
        /// Looks for ServiceDll first under the Parameters subkey, then on the service key itself;
        /// the empty segment makes Path.Combine return the service key path unchanged.
        /// </summary>
        private string ServiceGetSvcHostDllFileName(string serviceName)
        {
            foreach (var sKey in new[] { "Parameters", string.Empty })
            {
                var serviceKeyPath = Path.Combine(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services", serviceName, sKey);
                var entryValue = _registry.GetValue(serviceKeyPath, "ServiceDll", string.Empty, true) as string;
                if (!string.IsNullOrEmpty(entryValue))
                {
                    return ResolveEnvVar(entryValue, Environment.Is64BitOperatingSystem);
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// Keeps only services whose ImagePath, stored either as a string or as the first element
        /// of a string array, contains the svchost "-k" host path. Each is mapped to its resolved
        /// ServiceDll, and services without a DLL are left out.
        /// </summary>
        private Dictionary<string, string> ServiceLoadServiceDllList()
        {
            var dllList = new Dictionary<string, string>();
            // Set _serviceDllList dictionary at the first start of boot optimizer
            var services = _registry.GetSubKeyNames(string.Empty,
                @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services", true);
            foreach (var service in services)
            {
                object imagePathValue = _registry.GetValue(Path.Combine(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services", service), "ImagePath", string.Empty, true);
                var imagePath = imagePathValue as string;
                if (imagePath != null)
                {
                    if (imagePath.IndexOf(@"\System32\svchost.exe -k", StringComparison.OrdinalIgnoreCase) < 0)
                        continue;
                }
                else
                {
                    var strArray = imagePathValue as string[];
                    if (strArray == null || strArray.Length < 1 || strArray[0].IndexOf(@"\System32\svchost.exe -k", StringComparison.OrdinalIgnoreCase) < 0)
                        continue;
                }
                    var serviceDllFileName = ServiceGetSvcHostDllFileName(service);
                if (!string.IsNullOrWhiteSpace(serviceDllFileName))
                {
                    dllList.Add(service, serviceDllFileName);
                }
            }
            return dllList;
        }

        /// <summary>
        /// Compares each service name only with the one just before it. When the later name starts
        /// with the earlier one, the leftover text is counted as a suffix. Example: "Svc" followed
        /// by "Svc_ab12" counts "_ab12" once. The most frequent suffix wins; ties keep the first
        /// one counted, and no pairs give an empty string.
        /// </summary>
        private string ServiceGetShadowSuffix()
        {
            var serviceList = _registry.GetSubKeyNames(string.Empty,
                @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services", true);
            var suffix = new Dictionary<string, int>();
            for (var i = 0; i < serviceList.Count; i++)
            {
                if (i == 0)
                    continue;

                // check wether the current item has the last one as prefix
                if (!serviceList[i].StartsWith(serviceList[i - 1])) continue;
                // get the equal counts of this suffix
                var nameSuffix = serviceList[i].Substring(serviceList[i - 1].Length);
                if (suffix.ContainsKey(nameSuffix))
                {
                    ++suffix[nameSuffix];
                    continue;
                }
                // if the suffix is not in the list - add it
                suffix.Add(nameSuffix, 1);
            }

            // return the suffix with the higher occurence
            return suffix.Any() ? suffix.Aggregate((a, b) => a.Value > b.Value ? a : b).Key : string.Empty;
        }

        /// <summary>
        /// Gets the boot state of a service from its registry 'Start' value.
        /// </summary>
        /// <param name="serviceName">Service name to search for</param>
        /// <returns>The current boot state of the service</returns>
        private BootStoreItemState ServiceGetCurrentState(string serviceName)
        {
            try
            {
                // Unboxes the registry value as the enum. A missing value defaults to Automatic,
                // and a value of another type throws and is caught below.
                var startMode = (ServiceStartMode)_registry.GetValue(Path.Combine(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services", serviceName),
                    "Start", ServiceStartMode.Automatic, true);
                switch (startMode)
                {
                    case ServiceStartMode.Automatic:
                        var delayed = _registry.GetValue(Path.Combine(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services", serviceName),
                            "DelayedAutostart", 0, true);
                        // Automatic with DelayedAutostart equal to 1 is reported as Delayed; any
                        // other value, or a missing one, reads as Enabled.
                        return delayed.Equals(1) ? BootStoreItemState.Delayed : BootStoreItemState.Enabled;

                    case ServiceStartMode.Manual:
                        // Manual start is mapped to PassiveNext rather than Disabled.
                        return BootStoreItemState.PassiveNext;

                    case ServiceStartMode.Disabled:
                        return BootStoreItemState.Disabled;

                    default:
                        return BootStoreItemState.Enabled;
                }
            }
            catch(Exception e)
            {
                Logger.Warning("Unable to get current state for service {ServiceName}: {Message}", serviceName, e.Message);
                return BootStoreItemState.Enabled;
            }

        }

        /// <summary>
        /// Builds service items from the backend's list, skipping blacklisted names, services whose
        /// registry key no longer exists, and services whose executable path is blacklisted. Only
        /// Enabled services are recommended for delay; all others keep their current state.
        /// </summary>
        private List<IServiceStartupItem> ServiceSearchEntries()
        {
            var serviceInfoList = _servicesBackend.GetServices();
            if (!serviceInfoList.Any())
            {
                return new List<IServiceStartupItem>();
            }

            var items = new List<IServiceStartupItem>(serviceInfoList.Count);

            foreach (var serviceInfo in serviceInfoList)
            {
                if (IsBlacklisted(serviceInfo.DisplayName) || IsBlacklisted(serviceInfo.Name) ||
                    MarkedToRemove(serviceInfo.Name))
                {
                    continue;
                }

                var itemTitle = serviceInfo.Name;
                var shadowCopy = serviceInfo.IsShadowCopyProtected;

                // For svchost services this is the hosted DLL from the cache, so publisher,
                // validity and icon describe the DLL rather than svchost.
                var iconFile = FileUtils.GetCmdTarget(ServiceGetImagePath(itemTitle));
                var iconFilePublisher = _fileSystemBackend.GetFilePublisher(iconFile);

                var itemIsValid = ServiceIsValidItem(iconFile);

                var currentState = ServiceGetCurrentState(itemTitle);

                if (IsBlacklisted(iconFile))
                {
                    continue;
                }

                Logger.Verbose("Found startup service item \"{ItemName}\"", itemTitle);

                items.Add(new ServiceStartupItem
                {
                    Title = serviceInfo.DisplayName,
                    Publisher = string.IsNullOrEmpty(iconFilePublisher) ? "STR_UNKNOWN" : iconFilePublisher,
                    IsValid = itemIsValid,
                    IsSystem = IsSystem(iconFilePublisher),
                    CurrentState = currentState,
                    RecommendedState = (currentState == BootStoreItemState.Enabled)
                        ? BootStoreItemState.Delayed
                        : currentState,
                    IconFileName = iconFile,
                    ItemName = itemTitle,
                    IsShadowCopyProtected = shadowCopy,
                });
            }
            return items;
        }

        // No registry key for service was found, so it is already deleted
        private bool MarkedToRemove(string serviceName)
        {
            return !_registry.ContainsKey(string.Empty,
                Path.Combine(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services",
                serviceName), true);
        }
    }
}
