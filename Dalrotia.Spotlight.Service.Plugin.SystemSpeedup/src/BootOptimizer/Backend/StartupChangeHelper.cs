/*
 * Applies a planned startup change to one startup entry, moving it from its CurrentState to its
 * OptimizedState. The entry can be a startup-folder file, a Run registry value, a scheduled task
 * or a Windows service. Change picks the handler by item kind, and each handler's switch on
 * OptimizedState calls one transition method. That method first brings the item back to an enabled
 * baseline where needed, then applies the target state through MsconfigStartup, the file system,
 * registry, scheduler or services backends. Per-user paths rely on a cached user SID, which is
 * loaded from the active session at construction and on session events, or lazily on first use.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using FileOptions = Dalrotia.Spotlight.Common.Interface.Backends.FileOptions;
using System.Linq;
using System.ServiceProcess;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.CollectionItems;
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.Backend
{
    /// <summary>
    /// Exported for MEF composition, so the backends and helpers in the constructor are supplied by
    /// the container.
    /// </summary>
    [Export]
    public class StartupChangeHelper
    {
        private readonly IFileSystemBackend _fileSystemBackend;
        private readonly IRegistry _registry;
        private readonly IServicesBackend _servicesBackend;
        private readonly IUserModeHelperBackend _userModeHelperBackend;
        private readonly ISchedulerBackend _schedulerBackend;
        /// <summary>
        /// Receives the current session id in LoadUserEnvironment, so enable and disable calls
        /// through it act for the user of that session.
        /// </summary>
        private readonly MsconfigStartup _msconfigStartup;

        private static readonly ILogger Logger =
            LoggerFactory.GetLogger(typeof(StartupChangeHelper), Component.Service);

        /// <summary>
        /// Fallback SID used when no user SID can be resolved; GetSid treats it like an unloaded
        /// SID and retries the lookup.
        /// </summary>
        private const string NullSid = "S-1-0";
        /// <summary>
        /// Null until LoadUserEnvironment runs, then either the resolved user SID or NullSid; read
        /// through GetSid to build the per-user Run key path.
        /// </summary>
        private string _sid;
        /// <summary>
        /// Negative means the scheduler delay has not been read from the registry yet;
        /// GetDelayTimeInMin fills it once.
        /// </summary>
        private int _delayInMin = -1;

        /// <summary>
        /// Stores the backends, then returns early in a worker process, so no session handlers are
        /// attached and _sid stays null until GetSid loads it. In the main process it loads the
        /// environment for an already active session and subscribes to later session events.
        /// </summary>
        public StartupChangeHelper(
            IFileSystemBackend fileSystemBackend, IRegistry registry, IServicesBackend servicesBackend,
            IUserModeHelperBackend userModeHelperBackend, ISchedulerBackend schedulerBackend,
            MsconfigStartup msconfigStartup, IServiceWorkerHelper serviceWorkerHelper)
        {
            _fileSystemBackend = fileSystemBackend;
            _registry = registry;
            _servicesBackend = servicesBackend;
            _userModeHelperBackend = userModeHelperBackend;
            _schedulerBackend = schedulerBackend;
            _msconfigStartup = msconfigStartup;
            
            if (serviceWorkerHelper.IsWorkerProcess())
            {
                return;
            }

            // Session ids of 0 or below are skipped here; the SessionReady and SessionChanged
            // events load the environment once a user session appears.
            if (_userModeHelperBackend.SessionId > 0)
            {
                LoadUserEnvironment(_userModeHelperBackend.SessionId);
            }

            // Both events reuse LoadUserEnvironment, so a session switch replaces _sid and the
            // MsconfigStartup session id with those of the new user.
            _userModeHelperBackend.SessionReady += LoadUserEnvironment;
            _userModeHelperBackend.SessionChanged += LoadUserEnvironment;
        }

        /// <summary>
        /// The type checks run in order, so an item implementing more than one interface is handled
        /// by the first match. Every exception, including the unknown-type one, is caught, logged
        /// with the item's type, name and both states, and turned into a false result; true comes
        /// only from a handler that finished.
        /// </summary>
        public bool Change(IStartupItemBase startupItem)
        {
            try
            {
                if (startupItem is IFileStartupItem fileStartupItem)
                {
                    return ChangeFileStartupState(fileStartupItem);
                }

                if (startupItem is IRegistryStartupItem registryStartupItem)
                {
                    return ChangeRegistryStartupState(registryStartupItem);
                }

                if (startupItem is IServiceStartupItem serviceStartupItem)
                {
                    return ChangeServiceStartupState(serviceStartupItem);
                }

                if (startupItem is ISchedulerStartupItem schedulerStartupItem)
                {
                    return ChangeSchedulerStartupState(schedulerStartupItem);
                }

                throw new Exception("Unknown startup type");
            }
            catch (Exception exc)
            {
                // Service items are logged by their ItemName, all other kinds by their Title.
                var name = startupItem is IServiceStartupItem item 
                    ? item.ItemName 
                    : startupItem.Title;
                Logger.Error(exc, "Can't change {Type} \"{Name}\" from {CurrentState} to {OptimizedState}, " +
                                  "error: {Message}", startupItem.GetType().Name,
                    name, startupItem.CurrentState, startupItem.OptimizedState, exc.Message);
            }

            return false;
        }

        #region Load user environment
        
        /// <summary>
        /// Points MsconfigStartup at the session, then resolves the SID of the session's user
        /// through the registry. Errors are logged and swallowed, which leaves _sid at its previous
        /// value.
        /// </summary>
        private void LoadUserEnvironment(int sessionId)
        {
            try
            {
                Logger.Debug("Loading user environment for session {SessionId}", sessionId);

                _msconfigStartup.SessionId = sessionId;

                // Session 0 or below gives an empty string, so the check below turns it into
                // NullSid without asking for a user name.
                _sid = sessionId > 0 
                    ? _registry.GetSidByUserName(_userModeHelperBackend.GetUserName()) 
                    : string.Empty;

                if (string.IsNullOrEmpty(_sid))
                {
                    Logger.Error("No valid user sid found to load environment for session {SessionId}, " +
                                 "using null sid instead", sessionId);
                    _sid = NullSid;
                }
            }
            catch (Exception e)
            {
                Logger.Error(e, "Failed to load environment for session {SessionId}, error: {Message}", 
                    sessionId, e.Message);
            }
        }
        
        /// <summary>
        /// Returns the cached SID, reloading it when it is null or NullSid. Example: with SessionId
        /// 2 and nothing loaded yet, LoadUserEnvironment(2) runs and its result is returned. With
        /// SessionId -1, NullSid is returned and nothing is cached.
        /// </summary>
        private string GetSid()
        {
            if (_sid == null || _sid == NullSid)
            {
                Logger.Warning("Sid is null on request");
                
                if (_userModeHelperBackend.SessionId < 0)
                {
                    Logger.Error("Session id is still not valid");                 
                    return NullSid;
                }
                
                // Can still leave NullSid in _sid, for example for session 0, so the next call
                // tries again.
                LoadUserEnvironment(_userModeHelperBackend.SessionId);
            }

            Logger.Debug("GetSid returns {Sid}", _sid);
            return _sid;
        }
        
        #endregion
        #region FILE

        public string CommonStartup => Environment.GetFolderPath(Environment.SpecialFolder.CommonStartup);
        /// <summary>
        /// Resolved through the user-mode helper, so it gives the startup folder of the session
        /// user rather than of the service account.
        /// </summary>
        public string UserStartup => _userModeHelperBackend == null ? string.Empty : _userModeHelperBackend.GetShlVar(Environment.SpecialFolder.Startup);
        /// <summary>
        /// All-users delay folder under the expanded application data path; delayed startup files
        /// are parked here while out of the Startup folder.
        /// </summary>
        private string CommonDelayLoad => Path.Combine(
            System.Environment.ExpandEnvironmentVariables(BootOptimizerDefinitions.GetAppData(false)),
            "Delay Load for ALL");
        /// <summary>
        /// Per-user counterpart of CommonDelayLoad, with variables expanded in the session user's
        /// environment by the helper.
        /// </summary>
        private string UserDelayLoad => Path.Combine(
            _userModeHelperBackend.ExpandEnvironmentVariables(BootOptimizerDefinitions.GetAppData(true)),
            "Delay Load for Current");

        /// <summary>
        /// Returns true whenever the transition method returns; unknown states and transition
        /// failures throw and are reported by Change.
        /// </summary>
        private bool ChangeFileStartupState(IFileStartupItem item)
        {
            switch (item.OptimizedState)
            {
                case BootStoreItemState.Enabled:
                    Logger.Verbose("Enabling file startup item: {ItemFileName}", item.ItemFileName);
                    EnableFileItem(item);
                    break;
                case BootStoreItemState.Disabled:
                    Logger.Verbose("Disabling file startup item: {ItemFileName}", item.ItemFileName);
                    DisableFileItem(item);
                    break;
                case BootStoreItemState.Delayed:                   
                    Logger.Verbose("Delaying file startup item: {ItemFileName}", item.ItemFileName);
                    DelayFileItem(item);
                    break;
                case BootStoreItemState.Removed:                   
                    Logger.Verbose("Removing file startup item: {ItemFileName}", item.ItemFileName);
                    RemoveFileItem(item);
                    break;
                default:
                    throw new Exception("unexpected optimized state");
            }

            return true;
        }

        /// <summary>
        /// Only Disabled and Delayed items can be enabled. A disabled link is re-enabled through
        /// MsconfigStartup, and a delayed one is moved back from the delay folder.
        /// </summary>
        private void EnableFileItem(IFileStartupItem startupItem)
        {
            switch (startupItem.CurrentState)
            {
                case BootStoreItemState.Disabled:
                    // RegRootKey is 0 for an item with no UserName and 1 otherwise; Name is only
                    // the file name part of ItemFileName.
                    var mscItemInfo = new MsconfigItemInfo
                    {
                        EntityType = MscEntityType.Link,
                        Name = Path.GetFileName(startupItem.ItemFileName),
                        RegRootKey = string.IsNullOrEmpty(startupItem.UserName) ? 0 : 1,
                        Command = startupItem.ItemFileName,
                        UserName = startupItem.UserName
                    };

                    _msconfigStartup.EnableEntry(mscItemInfo);
                    break;
                case BootStoreItemState.Delayed:               
                    DelayedToEnabled(startupItem);
                    break;
                default:
                    throw new Exception("unexpected current state");
            }            
        }

        /// <summary>
        /// A delayed item is first moved back into its Startup folder, so the disable step always
        /// starts from an enabled link.
        /// </summary>
        private void DisableFileItem(IFileStartupItem startupItem)
        {
            switch (startupItem.CurrentState)
            {
                case BootStoreItemState.Enabled:                  
                    break;
                case BootStoreItemState.Delayed:                  
                    DelayedToEnabled(startupItem);
                    break;
                default:
                    throw new Exception("unexpected current state");
            }

            var mscItemInfo = new MsconfigItemInfo
            {
                EntityType = MscEntityType.Link,
                Name = Path.GetFileName(startupItem.ItemFileName),
                RegRootKey = string.IsNullOrEmpty(startupItem.UserName) ? 0 : 1,
                Command = startupItem.ItemFileName,
                Path = string.Empty,
                UserName = startupItem.UserName
            };

            _msconfigStartup.DisableEntry(mscItemInfo);
        }

        /// <summary>
        /// A disabled item is re-enabled first, since EnabledToDelayed moves the file out of the
        /// Startup folder and needs it to be there.
        /// </summary>
        private void DelayFileItem(IFileStartupItem startupItem)
        {
            switch (startupItem.CurrentState)
            {
                case BootStoreItemState.Disabled:
                    EnableFileItem(startupItem);
                    break;
                case BootStoreItemState.Enabled:
                    break;
                default:
                    throw new Exception("unexpected current state");
            }

            EnabledToDelayed(startupItem);
        }

        /// <summary>
        /// Disabled or Delayed items are re-enabled, and the item is marked Enabled, before
        /// ItemFileName is deleted.
        /// </summary>
        private void RemoveFileItem(IFileStartupItem startupItem)
        {
            switch (startupItem.CurrentState)
            {                   
                case BootStoreItemState.Delayed:
                case BootStoreItemState.Disabled:
                    EnableFileItem(startupItem);
                    // Updated here so the item's state matches the re-enabled file before it is
                    // deleted.
                    startupItem.CurrentState = BootStoreItemState.Enabled;
                    break;
                case BootStoreItemState.Enabled:
                    break;
                default:
                    throw new Exception("unexpected current state");
            }

            _fileSystemBackend.DeleteFile(startupItem.ItemFileName, FileOptions.None);
        }
      
        /// <summary>
        /// Moves the link from the common or user Startup folder into the matching delay folder,
        /// which is created when missing. Example: with no UserName and ItemFileName ending in
        /// app.lnk, CommonStartup\app.lnk moves to CommonDelayLoad\app.lnk. A failed move throws.
        /// </summary>
        private void EnabledToDelayed(IFileStartupItem startupItem)
        {
            if (string.IsNullOrEmpty(startupItem.ItemFileName))
            {
                throw new Exception("startup file name is null or empty");
            }

            var delayLoad = string.IsNullOrEmpty(startupItem.UserName) ? CommonDelayLoad : UserDelayLoad;
            if (!_fileSystemBackend.DirectoryExists(delayLoad))
            {
                _fileSystemBackend.CreateDirectory(delayLoad);
            }

            // Only the file name of ItemFileName is kept; both paths are rebuilt from the folders
            // chosen by UserName.
            var delayedFile = Path.Combine(delayLoad, Path.GetFileName(startupItem.ItemFileName));
            var startup = string.IsNullOrEmpty(startupItem.UserName) ? CommonStartup : UserStartup;
            var fromFilePath = Path.Combine(startup, Path.GetFileName(startupItem.ItemFileName));

            if (!_fileSystemBackend.MoveFile(fromFilePath, delayedFile, true, FileOptions.None))
            {
                throw new Exception("failed to move file");
            }

            // Records where the file was parked so a later step can find it.
            startupItem.BackupFile = delayedFile;
        }

        /// <summary>
        /// Moves a delayed link back into the Startup folder, or drops the parked copy if the
        /// Startup folder already has a file of that name. The delay folder is deleted once it is
        /// empty.
        /// </summary>
        private void DelayedToEnabled(IFileStartupItem startupItem)
        {
            if (string.IsNullOrEmpty(startupItem.ItemFileName))
            {
                throw new Exception("startup file name is null or empty");
            }

            var delayLoad = string.IsNullOrEmpty(startupItem.UserName) ? CommonDelayLoad : UserDelayLoad;
            var delayedFile = Path.Combine(delayLoad, Path.GetFileName(startupItem.ItemFileName));
            var startup = string.IsNullOrEmpty(startupItem.UserName) ? CommonStartup : UserStartup;
            var fromFilePath = Path.Combine(startup, Path.GetFileName(startupItem.ItemFileName));

            // A file already in the Startup folder wins, so the parked copy is deleted instead of
            // being moved back.
            if (_fileSystemBackend.FileExists(fromFilePath))
            {
                _fileSystemBackend.DeleteFile(delayedFile, FileOptions.None);
            }
            else
            {
                if (!_fileSystemBackend.MoveFile(delayedFile, fromFilePath, false, FileOptions.None))
                {
                    throw new Exception("failed to move file");
                }

                // BackupFile is cleared only when it still points at the file just moved.
                if (startupItem.BackupFile == delayedFile)
                {
                    startupItem.BackupFile = string.Empty;
                }
            }

            // Only the top level of the delay folder is checked; an empty folder is removed so no
            // empty folders stay behind.
            if (_fileSystemBackend.GetFiles(delayLoad, "*", SearchOption.TopDirectoryOnly).Length == 0)
            {
                _fileSystemBackend.DeleteDirectory(delayLoad);
            }
        }

        #endregion
        #region REGISTRY

        /// <summary>
        /// Key path such as HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Run, built
        /// by combining the hive name with the subkey.
        /// </summary>
        public string LocalMachineRun
            => Path.Combine(Microsoft.Win32.Registry.LocalMachine.Name, @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run");

        /// <summary>
        /// Per-user Run path under HKEY_USERS\&lt;sid&gt;; reading it may call LoadUserEnvironment
        /// through GetSid, and can give a path under NullSid.
        /// </summary>
        public string CurrentUserRun
            => Path.Combine(Microsoft.Win32.Registry.Users.Name, GetSid(), @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run");

        private bool ChangeRegistryStartupState(IRegistryStartupItem item)
        {
            switch (item.OptimizedState)
            {
                case BootStoreItemState.Enabled:
                    Logger.Verbose("Enabling registry startup item: {Key}", item.Key);
                    EnableRegistryItem(item);
                    break;
                case BootStoreItemState.Disabled:
                    Logger.Verbose("Disabling registry startup item: {Key}", item.Key);
                    DisableRegistryItem(item);
                    break;
                case BootStoreItemState.Delayed:
                    Logger.Verbose("Delaying registry startup item: {Key}", item.Key);
                    DelayRegistryItem(item);
                    break;
                case BootStoreItemState.Removed:
                    Logger.Verbose("Removing registry startup item: {Key}", item.Key);
                    RemoveRegistryItem(item);
                    break;
                default:
                    throw new Exception("unexpected optimized state");
            }

            return true;
        }

        /// <summary>
        /// A disabled value is re-enabled through MsconfigStartup with the item's key, value, view
        /// flag and a hive chosen by UserName; a delayed one is moved back from the delayed subkey.
        /// </summary>
        private void EnableRegistryItem(IRegistryStartupItem startupItem)
        {
            switch (startupItem.CurrentState)
            {
                case BootStoreItemState.Disabled:
                    // No UserName selects the LocalMachine hive, any UserName the Users hive.
                    var regItemInfo = new MsconfigItemInfo
                    {
                        EntityType = MscEntityType.Registry,
                        Name = startupItem.Title,
                        RegRootKey = (int) (string.IsNullOrEmpty(startupItem.UserName) ?
                            RegistryRoot.LocalMachine.Hive : RegistryRoot.Users.Hive),
                        Path = startupItem.Key,
                        Command = startupItem.Value,
                        UserName = startupItem.UserName,
                        IsWow64 = startupItem.IsWow64
                    };

                    _msconfigStartup.EnableEntry(regItemInfo);
                    break;
                case BootStoreItemState.Delayed:
                    DelayedToEnabled(startupItem);
                    break;
                default:
                    throw new Exception("unexpected current state");
            }            
        }

        /// <summary>
        /// A delayed value is first moved back into the Run key, so MsconfigStartup always disables
        /// from the enabled position.
        /// </summary>
        private void DisableRegistryItem(IRegistryStartupItem startupItem)
        {
            switch (startupItem.CurrentState)
            {
                case BootStoreItemState.Enabled:
                    break;
                case BootStoreItemState.Delayed:
                    DelayedToEnabled(startupItem);
                    break;
                default:
                    throw new Exception("unexpected current state");
            }

            var regItemInfo = new MsconfigItemInfo
            {
                EntityType = MscEntityType.Registry,
                Name = startupItem.Title,
                RegRootKey = (int) (string.IsNullOrEmpty(startupItem.UserName) ?
                    RegistryRoot.LocalMachine.Hive : RegistryRoot.Users.Hive),
                Path = startupItem.Key,
                Command = startupItem.Value,
                UserName = startupItem.UserName,
                IsWow64 = startupItem.IsWow64
            };

            _msconfigStartup.DisableEntry(regItemInfo);
        }

        /// <summary>
        /// A disabled value is re-enabled first, so the value is in the Run key before it is moved
        /// into the delayed subkey.
        /// </summary>
        private void DelayRegistryItem(IRegistryStartupItem startupItem)
        {
            switch (startupItem.CurrentState)
            {
                case BootStoreItemState.Disabled:
                    EnableRegistryItem(startupItem);
                    break;
                case BootStoreItemState.Enabled:
                    break;
                default:
                    throw new Exception("unexpected current state");
            }

            EnabledToDelayed(startupItem);
        }

        /// <summary>
        /// Re-enables a disabled or delayed value, marks it Enabled, then deletes the value named
        /// Title under Key; a failed delete throws.
        /// </summary>
        private void RemoveRegistryItem(IRegistryStartupItem startupItem)
        {
            switch (startupItem.CurrentState)
            {                   
                case BootStoreItemState.Delayed:
                case BootStoreItemState.Disabled:
                    EnableRegistryItem(startupItem);
                    startupItem.CurrentState = BootStoreItemState.Enabled;
                    break;
                case BootStoreItemState.Enabled:
                    break;
                default:
                    throw new Exception("unexpected current state");
            }

            if (!_registry.DeleteValue(startupItem.Key, startupItem.Title, startupItem.IsWow64))
            {
                throw new Exception("failed to removed registry item");
            }
        }

        /// <summary>
        /// Moves the value named Title from the Run key into the RegistryOptimizerDelayed subkey
        /// beneath it. The Run key is chosen from UserName, not from the item's Key, and when the
        /// value is absent nothing is moved and nothing is thrown.
        /// </summary>
        private void EnabledToDelayed(IRegistryStartupItem startupItem)
        {
            var runPath = string.IsNullOrEmpty(startupItem.UserName) ? LocalMachineRun : CurrentUserRun;
            var delayedPath = Path.Combine(runPath, BootOptimizerDefinitions.RegistryOptimizerDelayed);

            // Short-circuit: MoveValue is only attempted when the value exists, and only its
            // failure throws.
            if (_registry.ContainsValue(runPath, startupItem.Title, startupItem.IsWow64) &&
                !_registry.MoveValue(runPath, delayedPath, startupItem.Title, startupItem.IsWow64))
            {
                throw new Exception("failed to move registry value");
            }
        }

        /// <summary>
        /// Puts the value back into the Run key. If it is already there, a leftover copy in the
        /// delayed subkey is deleted; otherwise a copy in the delayed subkey is moved back. Having
        /// it in neither place is not an error.
        /// </summary>
        private void DelayedToEnabled(IRegistryStartupItem startupItem)
        {
            var runPath = string.IsNullOrEmpty(startupItem.UserName) ? LocalMachineRun : CurrentUserRun;
            var delayedPath = Path.Combine(runPath, BootOptimizerDefinitions.RegistryOptimizerDelayed);

            if (_registry.ContainsValue(runPath, startupItem.Title, startupItem.IsWow64))
            {
                if (_registry.ContainsValue(delayedPath, startupItem.Title, startupItem.IsWow64) &&
                    !_registry.DeleteValue(delayedPath, startupItem.Title, startupItem.IsWow64))
                {
                    throw new Exception("failed to remove an obsolete registry value");
                }
            }
            else if (_registry.ContainsValue(delayedPath, startupItem.Title, startupItem.IsWow64) && 
                     !_registry.MoveValue(delayedPath, runPath, startupItem.Title, startupItem.IsWow64))
            {
                throw new Exception("failed to move registry value");
            }

            // Removes the delayed subkey once it holds no values, so a delayed key with no values
            // does not remain.
            if (_registry.GetValueNames(null, delayedPath, false).Count == 0)
            {
                _registry.DeleteKey(null, delayedPath, false);
            }
        }

        #endregion
        #region SCHEDULER

        /// <summary>
        /// Re-registers a task from the XML kept in SystemRestore. A Removed task is created fresh,
        /// Manual is rejected, and every other state creates or updates the task.
        /// </summary>
        public bool RestoreSchedulerItem(ISchedulerStartupItem item)
        {
            switch (item.CurrentState)
            {
                case BootStoreItemState.Removed:
                    RestoreRemovedSchedulerItem(item);
                    return true;
                case BootStoreItemState.Manual:
                    throw new Exception("unexpected current state");
            }

            _schedulerBackend.RegisterTask(item.Path, item.SystemRestore, TaskCreation.CreateOrUpdate);
            return true;
        }
        
        /// <summary>
        /// Unlike the service handler, there is no Manual target here, so Manual reaches the
        /// default branch and throws.
        /// </summary>
        private bool ChangeSchedulerStartupState(ISchedulerStartupItem item)
        {
            switch (item.OptimizedState)
            {
                case BootStoreItemState.Enabled:
                    Logger.Verbose("Enabling scheduler startup item: {Path}", item.Path);
                    EnableSchedulerItem(item);
                    break;
                case BootStoreItemState.Disabled:
                    Logger.Verbose("Disabling scheduler startup item: {Path}", item.Path);
                    DisableSchedulerItem(item);
                    break;
                case BootStoreItemState.Delayed:
                    Logger.Verbose("Delaying scheduler startup item: {Path}", item.Path);
                    DelaySchedulerItem(item);
                    break;
                case BootStoreItemState.Removed:
                    Logger.Verbose("Removing scheduler startup item: {Path}", item.Path);
                    RemoveSchedulerItem(item);
                    break;
                default:
                    throw new Exception("unexpected optimized state");
            }

            return true;
        }

        /// <summary>
        /// Already removed tasks are left alone. Otherwise the task is stopped, deleted and its XML
        /// saved in SystemRestore so RestoreSchedulerItem can recreate it. A missing task is logged
        /// and treated as done, without an exception.
        /// </summary>
        private void RemoveSchedulerItem(ISchedulerStartupItem item)
        {
            switch (item.CurrentState)
            {
                case BootStoreItemState.Removed:
                    break;
                case BootStoreItemState.Manual:
                    throw new Exception("unexpected current state");
                default:
                    var task = _schedulerBackend.GetTask(item.Path);
                    if (task == null)
                    {
                        Logger.Error("Could not find scheduler task to remove: {Path}", item.Path);
                        return;
                    }
                    task.Stop();
                    _schedulerBackend.DeleteTask(item.Path);
                    // The XML comes from the task object fetched before deletion, so it still
                    // describes the deleted task.
                    item.SystemRestore = task.Xml;
                    break;
            }
        }

        /// <summary>
        /// Brings the task to an enabled baseline from Disabled or Removed, then sets its start
        /// delay and saves its XML. An already delayed task returns without touching the scheduler.
        /// </summary>
        private void DelaySchedulerItem(ISchedulerStartupItem item)
        {
            switch (item.CurrentState)
            {
                case BootStoreItemState.Disabled:
                    EnableSchedulerItem(item);
                    break;
                case BootStoreItemState.Delayed:
                    return;
                case BootStoreItemState.Removed:
                    RestoreRemovedSchedulerItem(item);
                    break;
                case BootStoreItemState.Enabled:
                    break;
                case BootStoreItemState.Manual:
                    throw new Exception("unexpected current state");
            }

            var task = _schedulerBackend.GetTask(item.Path);
            if (task == null)
            {
                Logger.Error("Could not find scheduler task to delay: {Path}", item.Path);
                return;
            }
            // The delay comes from GetDelayTimeInMin, which defaults to 5 minutes when the
            // registry has no value.
            task.Delay(GetDelayTimeInMin());
            _schedulerBackend.UpdateTask(task);
            item.SystemRestore = task.Xml;
        }

        /// <summary>
        /// Re-registers the task from SystemRestore with Create only when its state is not one of
        /// the listed ones; Enabled, Disabled and Delayed return, and Manual throws.
        /// </summary>
        private void RestoreRemovedSchedulerItem(ISchedulerStartupItem item)
        {
            switch (item.CurrentState)
            {
                case BootStoreItemState.Enabled:
                case BootStoreItemState.Disabled:
                case BootStoreItemState.Delayed: 
                    return;
                case BootStoreItemState.Manual:
                    throw new Exception("unexpected current state");
            }

            _schedulerBackend.RegisterTask(item.Path, item.SystemRestore, TaskCreation.Create);
        }

        /// <summary>
        /// Reuses EnableSchedulerItem for a delayed task and recreates a removed one, then turns
        /// the task off and saves its XML. An already disabled task is left unchanged.
        /// </summary>
        private void DisableSchedulerItem(ISchedulerStartupItem item)
        {
            switch (item.CurrentState)
            {
                case BootStoreItemState.Disabled:
                    return;
                case BootStoreItemState.Delayed:
                    EnableSchedulerItem(item);
                    break;
                case BootStoreItemState.Removed:
                    RestoreRemovedSchedulerItem(item);
                    break;
                case BootStoreItemState.Enabled:
                    break;
                case BootStoreItemState.Manual:
                    throw new Exception("unexpected current state");
            }

            var task = _schedulerBackend.GetTask(item.Path);
            if (task == null)
            {
                Logger.Error("Could not find scheduler task to delay: {Path}", item.Path);
                return;
            }
            task.Enable(false);
            _schedulerBackend.UpdateTask(task);
            item.SystemRestore = task.Xml;
        }

        /// <summary>
        /// Removed tasks are recreated from SystemRestore first; Disabled and Delayed go straight
        /// to turning the task on, and Enabled returns early.
        /// </summary>
        private void EnableSchedulerItem(ISchedulerStartupItem item)
        {
            switch (item.CurrentState)
            {
                case BootStoreItemState.Disabled:
                case BootStoreItemState.Delayed: 
                    break;
                case BootStoreItemState.Removed:
                    RestoreRemovedSchedulerItem(item);
                    break;
                case BootStoreItemState.Enabled:
                    return;
                case BootStoreItemState.Manual:
                    throw new Exception("unexpected current state");
            }

            var task = _schedulerBackend.GetTask(item.Path);
            if (task == null)
            {
                Logger.Error("Could not find scheduler task to delay: {Path}", item.Path);
                return;
            }
            task.Enable(true);
            _schedulerBackend.UpdateTask(task);
            item.SystemRestore = task.Xml;
        }

        /// <summary>
        /// Reads TaskSchedulerDelayTimeInMin once and caches it. For example, no value gives the
        /// default "5", so 5 is returned from then on. A non-numeric value makes TryParse store 0,
        /// which is also cached.
        /// </summary>
        private int GetDelayTimeInMin()
        {
            if (_delayInMin < 0)
            {
                int.TryParse(_registry.GetValue(BootOptimizerDefinitions.RegKey,
                    "TaskSchedulerDelayTimeInMin", "5", false) as string, out _delayInMin);
            }
            return _delayInMin;
        }

        #endregion
        #region SERVICE

        /// <summary>
        /// Services are the only kind with a Manual target state; the other handlers reject it.
        /// </summary>
        private bool ChangeServiceStartupState(IServiceStartupItem item)
        {
            switch (item.OptimizedState)
            {
                case BootStoreItemState.Enabled:
                    Logger.Verbose("Enabling service startup item: {ItemName}", item.ItemName);
                    EnableServiceItem(item);
                    break;
                case BootStoreItemState.Disabled:
                    Logger.Verbose("Disabling service startup item: {ItemName}", item.ItemName);
                    DisableServiceItem(item);
                    break;
                case BootStoreItemState.Delayed:
                    Logger.Verbose("Delaying service startup item: {ItemName}", item.ItemName);
                    DelayServiceItem(item);
                    break;
                case BootStoreItemState.Manual:
                    Logger.Verbose("Manualing service startup item: {ItemName}", item.ItemName);
                    ManualServiceItem(item);
                    break;
                case BootStoreItemState.Removed:
                    Logger.Verbose("Removing service startup item: {ItemName}", item.ItemName);
                    RemoveServiceItem(item);
                    break;
                default:
                    throw new Exception("unexpected optimized state");
            }

            return true;
        }

        /// <summary>
        /// Disabled services are re-enabled in MsconfigStartup and set to Automatic, delayed ones
        /// lose their delayed flag, and Manual ones are set to Automatic.
        /// </summary>
        private void EnableServiceItem(IServiceStartupItem startupItem)
        {
            switch (startupItem.CurrentState)
            {
                case BootStoreItemState.Disabled:
                    var mscConfigItem = new MsconfigItemInfo
                    {
                        EntityType = MscEntityType.Service,
                        Name = startupItem.ItemName,
                        RegRootKey = (int)RegistryRoot.LocalMachine.Hive
                    };
                    _msconfigStartup.EnableEntry(mscConfigItem);
                    SetServiceStartMode(startupItem, ServiceStartMode.Automatic);
                    break;
                case BootStoreItemState.Delayed:
                    DelayedToEnabled(startupItem);
                    break;
                case BootStoreItemState.Manual:
                    if (startupItem.CurrentState != BootStoreItemState.Delayed)
                    {
                        SetServiceStartMode(startupItem, ServiceStartMode.Automatic);
                    }
                    break;
                default:
                    throw new Exception("unexpected current state");
            }
        }

        /// <summary>
        /// A delayed service first loses its delayed flag; then the start mode is set to Disabled
        /// before the MsconfigStartup entry is disabled.
        /// </summary>
        private void DisableServiceItem(IServiceStartupItem startupItem)
        {
            switch (startupItem.CurrentState)
            {
                case BootStoreItemState.Enabled:
                    break;
                case BootStoreItemState.Delayed:
                    DelayedToEnabled(startupItem);
                    break;
                case BootStoreItemState.Manual:
                    break;
                default:
                    throw new Exception("unexpected current state");
            }

            SetServiceStartMode(startupItem, ServiceStartMode.Disabled);

            var mscConfigItem = new MsconfigItemInfo
            {
                EntityType = MscEntityType.Service,
                Name = startupItem.ItemName,
                RegRootKey = (int) RegistryRoot.LocalMachine.Hive
            };

            _msconfigStartup.DisableEntry(mscConfigItem);
        }
        
        /// <summary>
        /// Makes sure the service starts automatically, then sets its delayed flag. A disabled
        /// service is re-enabled and set to Automatic; a manual one is switched to Automatic; an
        /// enabled one is left as it is.
        /// </summary>
        private void DelayServiceItem(IServiceStartupItem startupItem)
        {
            switch (startupItem.CurrentState)
            {
                case BootStoreItemState.Disabled:
                    EnableServiceItem(startupItem);
                    SetServiceStartMode(startupItem, ServiceStartMode.Automatic);
                    break;
                case BootStoreItemState.Enabled:
                case BootStoreItemState.Manual:
                    // Only the Manual case passes this check, because an Enabled service already
                    // starts automatically.
                    if (startupItem.CurrentState != BootStoreItemState.Enabled)
                    {
                        SetServiceStartMode(startupItem, ServiceStartMode.Automatic);
                    }
                    break;
                default:
                    throw new Exception("unexpected current state");
            }

            EnabledToDelayed(startupItem);
        }

        /// <summary>
        /// A delayed or disabled service is first brought back to its enabled form, then its start
        /// mode is set to Manual in every accepted case.
        /// </summary>
        private void ManualServiceItem(IServiceStartupItem startupItem)
        {
            switch (startupItem.CurrentState)
            {
                case BootStoreItemState.Delayed:
                    DelayedToEnabled(startupItem);
                    break;
                case BootStoreItemState.Disabled:
                    EnableServiceItem(startupItem);
                    break;
                case BootStoreItemState.Enabled:
                    break;
                default:
                    throw new Exception("unexpected current state");
            }

            SetServiceStartMode(startupItem, ServiceStartMode.Manual);
        }

        /// <summary>
        /// Stops the service and deletes its key under Services, plus the key named with
        /// ShadowSuffix for a shadow-copy-protected service. The results of these calls are not
        /// checked.
        /// </summary>
        private void RemoveServiceItem(IServiceStartupItem startupItem)
        {
            _servicesBackend.StopService(startupItem.ItemName);
            _registry.DeleteKey(string.Empty, Path.Combine(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services", 
                startupItem.ItemName), true);
            if (startupItem.IsShadowCopyProtected)
            {
                _registry.DeleteKey(string.Empty, 
                    Path.Combine(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services", startupItem.ItemName) +
                    _servicesBackend.ShadowSuffix, true);
            }
        }

        private void EnabledToDelayed(IServiceStartupItem startupItem)
        {
            DelayService(startupItem, true);
        }

        private void DelayedToEnabled(IServiceStartupItem startupItem)
        {
            DelayService(startupItem, false);
        }

        /// <summary>
        /// Tries the services backend first unless the service is shadow-copy protected. If that is
        /// skipped or fails, DelayedAutoStart is written as 1 or 0 under the service key; a missing
        /// key is skipped without an error.
        /// </summary>
        private void DelayService(IServiceStartupItem startupItem, bool delayed)
        {
            if (!startupItem.IsShadowCopyProtected && _servicesBackend.DelayService(startupItem.ItemName, delayed))
            {
                return;
            }

            var path = Path.Combine(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services", startupItem.ItemName);
            if (_registry.ContainsKey(string.Empty, path, true))
            {
                _registry.SetValue(path, "DelayedAutoStart", delayed ? 1 : 0, 
                    RegistryValueKind.DWord, true);
            }         
        }

        /// <summary>
        /// Same fallback as DelayService, writing the Start value directly when the backend is
        /// skipped or fails. The cast uses ServiceStartMode's numbers, for example Automatic 2,
        /// Manual 3 and Disabled 4.
        /// </summary>
        private void SetServiceStartMode(IServiceStartupItem startupItem, ServiceStartMode startMode)
        {
            if (!startupItem.IsShadowCopyProtected && _servicesBackend.SetServiceStartMode(startupItem.ItemName, startMode))
            {
                return;
            }

            var path = Path.Combine(@"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services", startupItem.ItemName);
            if (_registry.ContainsKey(string.Empty, path, true))
            {
                _registry.SetValue(path, "Start", (uint)startMode, 
                    RegistryValueKind.DWord, true);
            }            
        }
       
        #endregion
    }
}
