/*
 * Records, lists and undoes startup-item and registry changes, grouping each batch of changes into
 * a snapshot row in the Startup database. NewSnapshot inserts a snapshot and caches it as the
 * current one. AddItem then stores one BootRestoreItem per change; for items being removed it
 * first backs up the file or service key into a per-snapshot location, and the first stored item
 * marks the snapshot recoverable. Restore reverts the chosen snapshot and every later snapshot of
 * the same type, newest first, then deletes their rows and backup folders. In uninstall mode it
 * instead replays all recoverable boot snapshots since installation and applies delayed items from
 * the fallback. Every database access here is paired with a ReleaseDatabase call, and user hives
 * loaded during a restore are unloaded, with the SID cache cleared, in Restore's finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FileOptions = Dalrotia.Spotlight.Common.Interface.Backends.FileOptions;
using System.Linq;
using System.Threading;
using Serilog;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Backend;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services;
using Dalrotia.Spotlight.Service.Database;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.Backend;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.CollectionItems;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Database;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;
using DryIoc;
using DryIocAttributes;
using Microsoft.Win32;
using System.Linq.Expressions;
using static System.Int32;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Restore
{
    /// <summary>
    /// Class RestoreService.
    /// </summary>
    /// <seealso cref="Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.IRestoreService" />
    [ExportEx(typeof(IRestoreService))]
    public class RestoreService : IRestoreService
    {
        #region Constructor and fields

        /// <summary>
        /// The logger - see <see cref="Serilog"/> for more information.
        /// </summary>
        private readonly ILogger _logger = LoggerFactory.GetLogger<RestoreService>(Component.Restore);

        /// <summary>
        /// The database provider.
        /// </summary>
        private readonly IDatabaseProvider _dbProvider;

        /// <summary>
        /// The scheduled startup backend implementation.
        /// </summary>
        private readonly IScheduledStartupBackend _scheduledStartupBackend;

        /// <summary>
        /// The filesystem backend.
        /// </summary>
        private readonly IFileSystemBackend _fileSystemBackend;

        /// <summary>
        /// The registry backend.
        /// </summary>
        private readonly IRegistry _registry;

        /// <summary>
        /// The user mode helper backend
        /// </summary>
        private readonly IUserModeHelperBackend _userModeHelperBackend;

        /// <summary>
        /// The boot store service.
        /// </summary>
        private readonly IBootStoreServiceHost _bootStoreService;

        /// <summary>
        /// The startup search helper.
        /// </summary>
        private readonly StartupSearchHelper _startupSearchHelper;

        /// <summary>
        /// The startup chage helper.
        /// </summary>
        private readonly StartupChangeHelper _startupChangeHelper;

        /// <summary>
        /// The boot apply service.
        /// </summary>
        private IBootApplyServiceHost _bootApplyService;

        /// <summary>
        /// The container.
        /// </summary>
        private readonly global::DryIoc.IContainer _container;

        /// <summary>
        /// The spotlight installation date.
        /// </summary>
        private readonly ISpotlightInstallationDate _spotlightInstallationDate;

        /// <summary>
        /// The scheduled startup fallback.
        /// </summary>
        private readonly ScheduledStartupFallback _scheduledStartupFallback;

        /// <summary>
        /// The checked user sids.
        /// </summary>
        private readonly Dictionary<string, bool> _checkedUserSids = new Dictionary<string, bool>(); 

        /// <summary>
        /// Initializes a new instance of the <see cref="RestoreService" /> class.
        /// </summary>
        /// <param name="dbProvider">The db provider.</param>
        /// <param name="scheduledStartupBackend">The scheduled startup backend.</param>
        /// <param name="fileSystemBackend">The filesystem backend.</param>
        /// <param name="registry">The registry manipulation backend</param>
        /// <param name="userModeHelperBackend">The usermode helper backend.</param>
        /// <param name="bootStoreService">The boot store service.</param>
        /// <param name="startupSearchHelper">The startup search helper.</param>
        /// <param name="startupChangeHelper">The startup change helper.</param>
        /// <param name="container">The container.</param>
        /// <param name="environment">The environment.</param>
        /// <param name="spotlightInstallationDate">The spotlight installation date.</param>
        /// <param name="scheduledStartupFallback">The scheduled startup fallback.</param>
        public RestoreService(IDatabaseProvider dbProvider, IScheduledStartupBackend scheduledStartupBackend, IFileSystemBackend fileSystemBackend,
            IRegistry registry, IUserModeHelperBackend userModeHelperBackend, IBootStoreServiceHost bootStoreService, StartupSearchHelper startupSearchHelper,
            StartupChangeHelper startupChangeHelper, global::DryIoc.IContainer container, IEnvironment environment, ISpotlightInstallationDate spotlightInstallationDate,
            ScheduledStartupFallback scheduledStartupFallback)
        {
            // The environment argument is not kept; it is only used below to build the two backup
            // roots.
            _dbProvider = dbProvider;
            _scheduledStartupBackend = scheduledStartupBackend;
            _fileSystemBackend = fileSystemBackend;
            _registry = registry;
            _userModeHelperBackend = userModeHelperBackend;
            _bootStoreService = bootStoreService;
            _startupSearchHelper = startupSearchHelper;
            _startupChangeHelper = startupChangeHelper;
            _container = container;
            _spotlightInstallationDate = spotlightInstallationDate;
            _scheduledStartupFallback = scheduledStartupFallback;
            // Both backup roots sit under CommonApplicationData and ProductDefinitions.AppPath.
            // Per-snapshot subfolders named by snapshot id are created by GetBackupPath and
            // removed by DeleteRestoreSnapshot.
            _backupFilesPath = Path.Combine(environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ProductDefinitions.AppPath, "Removed Startup Entries");
            _backupRegistryPath = Path.Combine(environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), ProductDefinitions.AppPath, "Removed Registry Entries");
        }

        #endregion

        #region Properties

        /// <summary>
        /// The boot apply host is resolved from the container on first access, not in the
        /// constructor, and then cached in _bootApplyService; only RevertBootItem reads it.
        /// </summary>
        private IBootApplyServiceHost BootApplyService => _bootApplyService ?? (_bootApplyService = global::DryIoc.Resolver.Resolve<IBootApplyServiceHost>(_container));

        #endregion

        #region Constants

        /// <summary>
        /// Rows here are matched by Key in AddItem and grouped by SnapshotId for restore and
        /// deletion.
        /// </summary>
        private const string BootRestoreItemsTableName = "BootRestoreItems";

        private const string RegistryRestoreItemsTableName = "RegistryRestoreItems";

        private const string RestoreSnapshotsTableName = "RestoreSnapshots";

        /// <summary>
        /// This collection is dropped as a whole after registry snapshots are restored.
        /// </summary>
        private const string CleanerRegistryExclusionsTableName = "CleanerRegistryExclusions";

        #endregion

        #region Private members

        /// <summary>
        /// The store path for all backup startup items.
        /// </summary>
        private readonly string _backupFilesPath;

        /// <summary>
        /// The store path for all backup registry entries.
        /// </summary>
        private readonly string _backupRegistryPath;

        /// <summary>
        /// The current restore snapshot.
        /// </summary>
        private RestoreSnapshot _currentSnapshot;

        #endregion

        #region IRestoreService implementation

        /// <summary>
        /// Adds a new restore item
        /// </summary>
        /// <param name="args">arguments</param>
        /// <returns>success or not</returns>
        public DefaultResponse AddItem(BootRestoreAddArgs args)
        {
            // Item can still be null at this point, hence the null-conditional access; it is only
            // validated after the snapshot lookup.
            _logger.Debug("Adding boot item {Kind} \"{Title}\" to restore table", args.Item?.Kind, args.Item?.Title);

            // A cached snapshot is reused as it is, so the lookup by args.SnapshotId only happens
            // when nothing is cached yet. A missing snapshot returns Error before a null item
            // would return InvalidArg.
            if (_currentSnapshot == null)
            {
                _currentSnapshot = FindSnapshot(args.SnapshotId);

                if (_currentSnapshot == null)
                {
                    _logger.Error("Can't add boot item: restore snapshot is undefined");
                    return new DefaultResponse { Response = EResponse.Error };
                }
            }

            if (args.Item == null)
            {
                _logger.Error("RestoreService.AddItem: invalid args, item = null");
                return new DefaultResponse { Response = EResponse.InvalidArg };
            }

            var newItemValues = args.Item;

            // Only items being removed need a physical backup; for any other state the item's
            // values are stored unchanged. BackupItem returns a clone with SystemPath or
            // SystemRestore rewritten, and any exception from it ends the call with Error before
            // anything is written.
            if (args.Item.OptimizedState == BootStoreItemState.DoOptimize)
            {
                try
                {
                    newItemValues = BackupItem(args.Item, args.SnapshotId);
                }
                catch (Exception e)
                {
                    _logger.Error(e, "Failed to backup an item");
                    return new DefaultResponse { Response = EResponse.Error };
                }
            }

            var newItem = new BootRestoreItem();

            // SnapshotId is assigned after the copy, so it overrides whatever value the copy
            // produced.
            ClassPropertiesHelper.Copy(newItemValues, newItem);

            newItem.SnapshotId = args.SnapshotId;

            var db = GetDatabase();

            try
            {
                // This is an upsert by Key. When exactly one stored row has the same Key, its Id
                // is reused and UpdateOrInsert overwrites that row, moving it to this snapshot.
                // With zero or several matches the Id is left unset.
                var existingItems = db.Find<BootRestoreItem>(BootRestoreItemsTableName, item => item.Key == newItem.Key);

                if (existingItems.Count == 1)
                    newItem.Id = existingItems.First().Id;

                if (!db.UpdateOrInsert(BootRestoreItemsTableName, newItem))
                {
                    _logger.Error("Failed to insert item into db");
                    return new DefaultResponse { Response = EResponse.Error };
                }

                // The snapshot is re-read by args.SnapshotId and saved with Recoverable set.
                // RestoreAllSnapshots skips snapshots that never received an item.
                if (!_currentSnapshot.Recoverable)
                {
                    //make snapshot recoverable because now we add a first sucessful restore item
                    var snapshots = db.Find<RestoreSnapshot>(RestoreSnapshotsTableName, item => item.Id == args.SnapshotId);

                    if (snapshots.Count == 1)
                    {
                        var snapshot = snapshots.First();
                        snapshot.Recoverable = true;

                        db.UpdateOrInsert(RestoreSnapshotsTableName, snapshot);
                    }
                }
            }
            finally
            {
                // The delayed release passes a 3-second TimeSpan to the provider; see
                // ReleaseDatabase.
                ReleaseDatabase(true);
            }

            return new DefaultResponse { Response = EResponse.Success };
        }

        /// <summary>
        /// Gets the snapshots.
        /// </summary>
        /// <param name="args">Requested snapshot type</param>
        /// <returns>All not deleted restore snapshot items</returns>
        public RestoreGetSnapshotsResponse GetSnapshots(RestoreGetSnapshotsArgs args)
        {
            // All snapshots of the type are returned, recoverable or not. The release uses a zero
            // delay.
            var snapshots = GetDatabase().Find<RestoreSnapshot>(RestoreSnapshotsTableName, item => item.RestoreType == args.RestoreType);

            ReleaseDatabase(false);

            return new RestoreGetSnapshotsResponse
                       {
                           Response = EResponse.Success,
                           Snapshots = snapshots
                       };
        }

        /// <summary>
        /// Initializes a new restore snapshot (a list of changes done during one transaction).
        /// </summary>
        /// <param name="args">The arguments.</param>
        /// <returns>The new snapshot Id.</returns>
        public RestoreSnapshotResponse NewSnapshot(RestoreNewSnapshotArgs args)
        {
            // Existing backup folders get their security reapplied before any new backup is
            // written into them.
            SecureRestorePaths();

            // The same timestamp is stored as CreationTime and then used to find the inserted row
            // again, because UpdateOrInsert only reports success, not the new Id.
            var timestamp = DateTime.UtcNow;

            // Setting SessionId before GetUserName selects whose user name is recorded.
            // RevertBootItem later maps that name back to a session id.
            _userModeHelperBackend.SessionId = args.SessionId;
            string userName = _userModeHelperBackend.GetUserName();

            var db = GetDatabase();

            try
            {
                if (!db.UpdateOrInsert(RestoreSnapshotsTableName, new RestoreSnapshot
                {
                    CreationTime = timestamp,
                    Recoverable = false,
                    UserName = userName,
                    RestoreType = args.RestoreType,
                    Origin = args.Origin
                }))
                {
                    _logger.Error("Could not insert a new snapshot into RestoreSnapshotsTable");
                    return new RestoreSnapshotResponse { Response = EResponse.Error };
                }

                // Two snapshots of the same type with an identical timestamp would give a count of
                // 2 here and fail the call.
                var snapshots = db.Find<RestoreSnapshot>(RestoreSnapshotsTableName,
                    item => item.CreationTime == timestamp && item.RestoreType == args.RestoreType);

                if (snapshots.Count != 1)
                {
                    _logger.Error("Could not get id of new generated snapshot from RestoreSnapshotsTable");
                    return new RestoreSnapshotResponse { Response = EResponse.Error };
                }

                // The new snapshot becomes the cached current one for the following AddItem calls.
                _currentSnapshot = snapshots.First();
            }
            finally
            {
                ReleaseDatabase(true);
            }

            return new RestoreSnapshotResponse
            {
                Response = EResponse.Success,
                SnapshotId = _currentSnapshot.Id
            };
        }

        /// <summary>
        /// Restores a restore snapshot.
        /// </summary>
        /// <param name="args">The account arguments.</param>
        /// <returns>The result.</returns>
        public DefaultResponse Restore(RestoreSnapshotArgs args)
        {
            try
            {
                // check for correct access rights
                SecureRestorePaths();
                // Rows with SnapshotId 0 are assigned to a snapshot before any lookup by snapshot
                // id runs.
                CheckAndRepairRestoreTable();

                // In uninstall mode args.SnapshotId is ignored.
                if (args.UninstallMode)
                {
                    // Only boot snapshots created at or after the installation date are restored;
                    // if no date is known, DateTime.MinValue lets every recoverable one through.
                    var uninstallResponse = RestoreAllSnapshots(RestoreType.BootItem, GetInstallationDate());

                    RestoreDelayedBootItemsFallback();

                    return uninstallResponse;
                }

                _logger.Debug("Restore snapshot {SnapshotId}", args.SnapshotId);

                var snapshot = FindSnapshot(args.SnapshotId);

                if (snapshot == null)
                {
                    return new DefaultResponse { Response = EResponse.InvalidArg };
                }

                // Every same-type snapshot created at or after the chosen one is reverted.
                // Example: with snapshots at 10:00, 11:00 and 12:00, restoring 11:00 processes
                // 12:00 then 11:00 and leaves 10:00 in place.
                var allSnapshotsUpToDate = GetSnapshots(new RestoreGetSnapshotsArgs() { RestoreType = snapshot.RestoreType }).Snapshots
                    .Where(item => item.CreationTime >= snapshot.CreationTime);

                var rList = allSnapshotsUpToDate.OrderByDescending(item => item.CreationTime).ToList();

                var response = new DefaultResponse { Response = EResponse.Success };

                foreach (var nextSnapshot in rList)
                {
                    // All snapshots in rList share the requested type because of the filter above,
                    // so switching on snapshot.RestoreType applies to every one of them.
                    switch (snapshot.RestoreType)
                    {
                        case RestoreType.BootItem:
                            if (!RestoreBootItems(nextSnapshot))
                                response.Response = EResponse.Error;
                            break;
                        case RestoreType.RegistryEntry:
                            if (!RestoreRegistryItems(nextSnapshot))
                                response.Response = EResponse.Error;
                            break;
                        default:
                            // This throw happens inside the try, so the finally block still
                            // unloads hives.
                            throw new ArgumentOutOfRangeException($"Unsupported RestoreType: {snapshot.RestoreType}");
                    }

                    // Deletion runs even when reverting that snapshot failed; the error is only
                    // recorded in the response.
                    if (!DeleteRestoreSnapshot(nextSnapshot.Id, snapshot.RestoreType))
                        response.Response = EResponse.Error;            
                }

                // The result is Success only if every revert and deletion succeeded; a failure
                // never stops the loop early.
                return response;
            }
            finally
            {
                // Unloads hives loaded by CheckAndLoadUserHive or the fallback. The SID cache is
                // cleared because its true entries no longer reflect loaded hives.
                UserRegistryHives.UnloadAll();
                _checkedUserSids.Clear();
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Gets the database.
        /// </summary>
        /// <returns>the database or null</returns>
        private IDatabaseService GetDatabase() => _dbProvider.GetDatabase(DatabaseType.Startup, false);

        /// <summary>
        /// True passes a 3-second TimeSpan to the provider and false passes zero. The argument only
        /// selects which of the two is sent.
        /// </summary>
        private void ReleaseDatabase(bool delayed) => _dbProvider.ReleaseDatabase(DatabaseType.Startup,
            TimeSpan.FromSeconds(delayed ? 3 : 0));

        /// <summary>
        /// Checks the restore table and repairs it if the format is wrong.
        /// </summary>
        private void CheckAndRepairRestoreTable()
        {
            // Opens the database itself and releases it in the finally block with a zero delay.
            var db = GetDatabase();

            try
            {
                _logger.Debug("Check restore table format");

                var items = db.GetCollection<BootRestoreItem>(BootRestoreItemsTableName);

                // The table is left untouched when it is empty or every row has a positive
                // SnapshotId. A row with a negative id also fails this test and triggers a
                // rewrite, but it is not changed by the line below.
                if (!items.Any() || items.All(item => item.SnapshotId > 0))
                    return;

                _logger.Debug("Fixing restore table format...");

                // Rows with SnapshotId 0 are attached to snapshot 1, and the whole collection is
                // written back.
                items.Where(item => item.SnapshotId == 0).ForEach(it => { it.SnapshotId = 1; });

                db.CreateOrRewriteCollection(BootRestoreItemsTableName, items);

                _logger.Information("Restore table format is fixed.");
            }
            finally
            {
                ReleaseDatabase(false);
            }
        }

        /// <summary>
        /// Secures the backup folders of the restore service if they exist.
        /// </summary>
        private void SecureRestorePaths()
        {
            // Only folders that already exist are secured. New per-snapshot folders get
            // RestrictAcl when GetBackupPath creates them.
            if (_fileSystemBackend.DirectoryExists(_backupFilesPath))
            {
                FileSystemSecurityHelper.SecurePath(_backupFilesPath, null);
                FileSystemSecurityHelper.RestrictAcl(_backupFilesPath);
            }

            if (_fileSystemBackend.DirectoryExists(_backupRegistryPath))
            {
                FileSystemSecurityHelper.SecurePath(_backupRegistryPath, null);
                FileSystemSecurityHelper.RestrictAcl(_backupRegistryPath);
            }
        }

        private RestoreSnapshot FindSnapshot(long snapshotId)
        {
            // The database is released before the result is examined. Zero matches or more than
            // one match both yield null.
            var snapshots = GetDatabase().Find<RestoreSnapshot>(RestoreSnapshotsTableName, item => item.Id == snapshotId);

            ReleaseDatabase(true);

            if (snapshots.Count != 1)
            {
                return null;
            }

            return snapshots.First();
        }

        private List<BootStoreItem> GetOptimizedItems()
        {
            // Every item in the Current boot store location is collected, not only those touched
            // by the snapshot. DeleteItemsFromBootStore later deletes this whole list.
            var optimizedItems = new List<BootStoreItem>();

            // Create a new list with optimized items before restoring - the underlying collection 
            // may change if we restore an optimized file autorun (rebuild cache)
            foreach (var itemId in _bootStoreService.GetItems(new BootStoreGetItemsArgs() { Location = BootStoreLocation.Current }).ItemIds)
            {
                // Ids whose lookup returns no item are dropped from the list.
                var item = _bootStoreService.GetItem(new BootStoreGetDeleteArgs() { Location = BootStoreLocation.Current, ItemId = itemId }).Item;

                if (item != null)
                    optimizedItems.Add(item);
            }

            return optimizedItems;
        }

        /// <summary>
        /// Restores a boot item.
        /// </summary>
        /// <param name="item">The boot item.</param>
        /// <returns><c>true</c> if the item could be restored, <c>false</c> otherwise.</returns>
        private bool RestoreBootItem(BootStoreItem item)
        {
            switch (item.Kind)
            {
                case BootStoreItemKind.RunItem:
                case BootStoreItemKind.RunOnceItem:
                    // The lowest bit of SystemAttributes becomes the isDisabled flag passed to
                    // SetValue. For example, 3 & 1 = 1 gives true, and 2 & 1 = 0 gives false.
                    bool isDisabled = (item.SystemAttributes & 1) > 0;

                    // Target and arguments are joined into one string value named after Title
                    // under SystemPath. BackupItem rewrote SystemPath to LocalMachineRun for Run
                    // items and to CurrentUserRun for RunOnce items.
                    var registryData = FileUtils.CombineTargetAndArgs(item.TargetFile, item.TargetArgs);

                    return _registry.SetValue(item.SystemPath, item.Title, registryData, RegistryValueKind.String, isDisabled);

                case BootStoreItemKind.StartupFile:
                case BootStoreItemKind.TaskbarFile:
                    // Moves the backup copy at SystemRestore back to its original location,
                    // overwriting any file already there.
                    return _fileSystemBackend.MoveFile(item.SystemRestore, item.SystemPath, true, FileOptions.Overwrite);

                case BootStoreItemKind.ServiceRegistryKey:
                    // Moves the backed-up key from SystemRestore back to SystemPath\SystemEntry.
                    // Path.Combine joins the registry path with a backslash.
                    return _registry.MoveKey(item.SystemRestore, false, Path.Combine(item.SystemPath, item.SystemEntry), true, false);

                case BootStoreItemKind.SchedulerTask:
                    return _startupChangeHelper.RestoreSchedulerItem(ToSchedulerStartupItem(item));

                default:
                    _logger.Error("BootStoreItem.Kind: {Kind} is not supported by RestoreService", item.Kind);
                    return false;
            }
        }

        /// <summary>
        /// Converts the <see cref="BootStoreItem"/> to <see cref="ISchedulerStartupItem"/>.
        /// </summary>
        /// <param name="item">The boot store item.</param>
        /// <returns>The converted scheduler startup item.</returns>
        private ISchedulerStartupItem ToSchedulerStartupItem(BootStoreItem item)
        {
            // CurrentState takes OriginalState. RevertBootItem calls this before swapping the
            // states, so CurrentState is the pre-optimization state.
            return new SchedulerStartupItem
            {
                Title = item.Title,
                Path = item.SystemPath,
                Description = item.Description,
                SystemRestore = item.SystemRestore,
                IconFileName = item.TargetIcon,
                TargetArgs = item.TargetArgs,
                TargetFileName = item.TargetFile,
                IsValid = item.IsValid,
                IsSystem = item.IsSystem,
                Publisher = item.Publisher,
                CurrentState = item.OriginalState,
                OptimizedState = item.OptimizedState
            };
        }

        /// <summary>
        /// Reverts a boot item from an earlier optimization.
        /// </summary>
        /// <param name="item">The boot item.</param>
        /// <param name="optimizedItems">The optimized items to keep the cache list up to date.</param>
        /// <param name="snapshot">The snapshot item for reverting and recreating the startup item.</param>
        /// <returns><c>true</c> if the item could be revoked, <c>false</c> otherwise.</returns>
        private bool RevertBootItem(BootStoreItem item, List<BootStoreItem> optimizedItems, RestoreSnapshot snapshot)
        {
            _logger.Debug("Restoring item {Title}, from {OptimizedState} to {OriginalState}", item.Title, item.OptimizedState, item.OriginalState);

            // Nothing was changed for this item, so it counts as restored.
            if (item.OptimizedState == item.OriginalState)
            {
                _logger.Debug("Skipped restoring an unchanged item");
                return true;
            }

            // Items that were valid when recorded but whose target no longer checks out are
            // skipped as a success. Items that were never valid are still reverted.
            if (!IsValidItem(item) && item.InitiallyValid)
            {
                _logger.Debug("Skipped restoring an invalid item");
                return true;
            }

            // CheckAndLoadUserHive returns true for paths outside HKEY_USERS, so only per-user
            // RunOnce paths can fail here.
            if (item.Kind == BootStoreItemKind.RunOnceItem && !CheckAndLoadUserHive(item.SystemPath))
            {
                _logger.Error("Can't restore removed item: failed to load required user registry hive");
                return false;
            }

            // Removed items, and every scheduler task, are first put back from their backup; if
            // that fails the revert stops before OptimizeItem runs.
            if (item.OptimizedState == BootStoreItemState.DoOptimize || item.Kind == BootStoreItemKind.SchedulerTask)
            {
                // Need to restore removed item first to be able to rename it
                if (RestoreBootItem(item))
                {
                    _logger.Debug("Removed item is restored");
                }
                else
                {
                    _logger.Error("Failed to restore removed item");
                    return false;
                }
            }

            // The two states are swapped so that OptimizeItem treats the original state as the new
            // target. Example: Original NoneOrDefault and Optimized Delayed become Optimized
            // NoneOrDefault and Original Delayed.
            var optimizedState = item.OptimizedState;
            item.OptimizedState = item.OriginalState;
            item.OriginalState = optimizedState;

            // The session comes from the user name recorded in the snapshot, so the change is
            // applied in that user's session.
            var result = BootApplyService.OptimizeItem(new BootApplyOptimizeItemArgs
            {
                SessionId = _userModeHelperBackend.GetSessionIdByUsername(snapshot.UserName),
                Item = item
            });

            if (result.Response != EResponse.Success)
            {
                _logger.Error("Failed to restore changed item");
                return false;
            }

            // The cached entry with the same Key gets the swapped states, keeping the list
            // consistent with what was applied.
            var optimizedItem = optimizedItems.FirstOrDefault(entry => entry.Key == item.Key);

            if (optimizedItem != null)
            {
                optimizedItem.OptimizedState = item.OptimizedState;
                optimizedItem.OriginalState = item.OriginalState;
            }

            return true;
        }

        /// <summary>
        /// Checks if the undo item is valid and exists at its target.
        /// </summary>
        /// <param name="item">The undo item.</param>
        /// <returns><c>true</c> if the undo item could be restored, <c>false</c> otherwise.</returns>
        private bool IsValidItem(BootStoreItem item)
        {
            switch (item.Kind)
            {
                case BootStoreItemKind.RunItem:
                case BootStoreItemKind.RunOnceItem:
                    // Run and RunOnce items are valid when their target file exists.
                    return _fileSystemBackend.FileExistsEnv(item.TargetFile, true);

                case BootStoreItemKind.StartupFile:
                case BootStoreItemKind.TaskbarFile:
                    return _startupSearchHelper.FileIsValidItem(item.TargetFile);

                case BootStoreItemKind.ServiceRegistryKey:
                    // For services, the stored image path is resolved first, then the command
                    // target is extracted from it and validated.
                    var imagePath = _startupSearchHelper.ServiceGetImagePath(item.SystemEntry, true);

                    var cmd = FileUtils.GetCmdTarget(imagePath);

                    return _startupSearchHelper.ServiceIsValidItem(cmd);

                case BootStoreItemKind.SchedulerTask:
                    // A scheduler task is only checked for a non-blank backup location.
                    return !string.IsNullOrWhiteSpace(item.SystemRestore);

                default:
                    _logger.Error("BootStoreItem.Kind: {Kind} is not supported by RestoreService", item.Kind);
                    return false;
            }
        }

        /// <summary>
        /// Deletes this restored items from the BootStore.
        /// </summary>
        /// <param name="optimizedItems">The items need to be deleted.</param>
        private void DeleteItemsFromBootStore(List<BootStoreItem> optimizedItems)
        {
            // BeginUpdate is polled every 50 ms against a 1000 ms budget: one first attempt plus
            // at most 20 retries, after which timeout reaches 0.
            int timeout = 1000;
            bool isLocked = !(_bootStoreService.BeginUpdate(new BootStoreBeginEndUpdateArgs()
                            { Location = BootStoreLocation.Current }).Response == EResponse.Success);
            while (isLocked && timeout > 0)
            {
                Thread.Sleep(50);
                timeout -= 50;
                isLocked = !(_bootStoreService.BeginUpdate(new BootStoreBeginEndUpdateArgs()
                                { Location = BootStoreLocation.Current }).Response == EResponse.Success);
            }

            // On timeout nothing is deleted and EndUpdate is not called, since the lock was never
            // taken.
            if (isLocked)
            {
                _logger.Warning("Locking BootStore for deleting BootStoreItem timed out");
                return;
            }

            foreach (var item in optimizedItems)
            {
                var resp = _bootStoreService.DeleteItem(new BootStoreGetDeleteArgs()
                                { Location = BootStoreLocation.Current, ItemId = item.Id });
                // A failed delete is logged and the loop continues with the next item.
                if (resp.Response != EResponse.Success)
                {
                    _logger.Error("Failed to update optimized item \"{Title}\", id {Id} from db after restoring",
                        item.Title, item.Id);
                }
            }
            _bootStoreService.EndUpdate(new BootStoreBeginEndUpdateArgs() { Location = BootStoreLocation.Current });
        }

        /// <summary>
        /// Restores boot items from the given <see cref="RestoreSnapshot"/> item.
        /// </summary>
        /// <param name="snapshot">The snapshot to restore.</param>
        /// <returns><c>true</c> if the items could be restored, <c>false</c> otherwise.</returns>
        private bool RestoreBootItems(RestoreSnapshot snapshot)
        {
            // The database is released before the items are processed.
            var items = GetDatabase().Find<BootRestoreItem>(BootRestoreItemsTableName, item => item.SnapshotId == snapshot.Id);

            ReleaseDatabase(true);

            // A null result counts as failure; an empty one succeeds without touching the boot
            // store.
            if (items == null)
                return false;

            if (items.Count == 0)
                return true;

            // The boot store list is gathered once per snapshot, before any item is reverted.
            var optimizedItems = GetOptimizedItems();

            bool result = true;

            foreach (var item in items)
            {
                if (!RevertBootItem(item, optimizedItems, snapshot))
                    result = false;
            }

            // Runs after all reverts, whether or not they succeeded.
            DeleteItemsFromBootStore(optimizedItems);

            return result;
        }

        private bool RestoreRegistryItems(RestoreSnapshot snapshot)
        {
            // The database stays open through the whole loop and is released in the finally block.
            var db = GetDatabase();

            try
            {
                var items = db.Find<RegistryRestoreItem>(RegistryRestoreItemsTableName, item => item.SnapshotId == snapshot.Id);

                if (items == null)
                {
                    return false;
                }

                if (items.Count == 0)
                {
                    return true;
                }

                bool result = true;

                foreach (var item in items)
                {
                    // Because of the short-circuit, an item whose hive cannot be loaded is skipped
                    // without setting result to false.
                    if (CheckAndLoadUserHive(item.Key) && !RestoreRegistryItem(item))
                    {
                        result = false;
                    }
                }

                // The exclusions collection is dropped whenever at least one item was found, even
                // if some restores failed.
                db.DeleteCollection(CleanerRegistryExclusionsTableName);

                return result;
            }
            finally
            {
                ReleaseDatabase(true);
            }
        }

        private bool RestoreRegistryItem(RegistryRestoreItem item)
        {
            // An empty Item means the row stands for a whole key. The key is recreated, then its
            // exported content is imported from Value, which is passed as null when Value is not a
            // string.
            if (string.IsNullOrEmpty(item.Item))
            {
                _logger.Debug("Restoring registry key {Key}", item.Key);

                if (!_registry.CreateKey(string.Empty, item.Key, true))
                {
                    _logger.Error("Failed to restore a registry key");
                    return false;
                }

                if (!_registry.ImportKey(item.Value as string))
                {
                    _logger.Error("Failed to restore the content of the registry key");
                    return false;
                }
            }
            else
            {
                _logger.Debug("Restoring registry item {Item}", item.Item);

                // Otherwise a single value is written back with its stored value kind.
                if (!_registry.SetValue(item.Key, item.Item, item.Value, item.ValueKind, true))
                {
                    _logger.Error("Failed to restore registry item");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Gets the installation date.
        /// </summary>
        /// <returns>The installation date.</returns>
        private DateTime GetInstallationDate()
        {
            // DateTime.MinValue is used when no installation date is available, so no snapshot is
            // excluded by date.
            return _spotlightInstallationDate.Value.ValueOr(DateTime.MinValue);
        }

        /// <summary>
        /// Restore delayed boot items saved in fallback.
        /// </summary>
        private void RestoreDelayedBootItemsFallback()
        {
            // save user name to compare with all userSessionIds
            int userSessionId = Impersonate.DetectCurrentUserSessionId();
            // The current user's name is the reference for detecting that user's other sessions.
            _userModeHelperBackend.SessionId = userSessionId;
            string userName = _userModeHelperBackend.GetUserName();
            bool isCurrentUser = false;

            // restore all delayed items for all sessions
            foreach (var sessionId in _userModeHelperBackend.GetAvailableSessionIds())
            {
                _logger.Debug("Looking for delayed items for session id {SessionId}", sessionId);

                // if we are working for the same user but uninstall us from another user session the
                // items are already restored, so we no need to restore the same delayed items
                string userNameFromSession = _userModeHelperBackend.GetUserNameFromSession(sessionId);
                // Only the first session belonging to the current user is processed. Example: if
                // sessions 1 and 3 belong to the current user and 2 to another, 1 and 2 are
                // handled and 3 is skipped.
                if (userNameFromSession == userName)
                {
                    if (isCurrentUser)
                        continue;
                    isCurrentUser = true;
                }

                // build delayed file items from fallback and restore them
                var delayedFileItems = _startupSearchHelper.FindFileItems(sessionId).Where(item => item.CurrentState == BootStoreItemState.Delayed).ToList();
                _logger.Debug("Found {Count} not restored file items", delayedFileItems.Count);
                foreach (var item in delayedFileItems)
                {
                    _logger.Debug("Fallback restore {Title}", item.Title);
                    // Resetting OptimizedState to NoneOrDefault before Change makes the helper
                    // return the item to its default state.
                    item.OptimizedState = BootStoreItemState.NoneOrDefault;
                    _startupChangeHelper.Change(item);
                }

                // restore logons in user registry
                if (userNameFromSession != userName)
                {
                    // Other users' hives are loaded so that their registry entries can be changed;
                    // Restore's finally block unloads them.
                    UserRegistryHives.Load(_registry, userNameFromSession);
                }

                // build delayed registry items from fallback and restore them
                var delayedRegistryItems = _startupSearchHelper.FindRegistryItems(sessionId).Where(item => item.CurrentState == BootStoreItemState.Delayed).ToList();
                _logger.Debug("Found {Count} not restored registry items", delayedRegistryItems.Count);
                foreach (var item in delayedRegistryItems)
                {
                    _logger.Debug("Fallback restore {Title}", item.Title);
                    // Registry items get the same reset as the file items above.
                    item.OptimizedState = BootStoreItemState.NoneOrDefault;
                    _startupChangeHelper.Change(item);
                }

                // clear delayed items for this session
                _scheduledStartupFallback.Remove();
            }
        }

        /// <summary>
        /// Checks and load user hive from the given registry key.
        /// </summary>
        /// <param name="registryKey">The checking registry key.</param>
        /// <returns><c>true</c> if there is no user hive or can be loaded, otherwise <c>false</c>.</returns>
        private bool CheckAndLoadUserHive(string registryKey)
        {
            // Keys outside HKEY_USERS need no hive, so they pass. For "HKEY_USERS\<sid>\Software",
            // the split gives items[1] as the SID.
            if (!registryKey.StartsWith("HKEY_USERS", StringComparison.OrdinalIgnoreCase))
                return true;

            var items = registryKey.Split('\\');

            if (items.Length < 2)
                return true;

            var sid = items[1];

            // Each SID is checked at most once per Restore call; a failed load is cached as false
            // and not retried.
            if (_checkedUserSids.ContainsKey(sid))
                return _checkedUserSids[sid];

            var userName = _registry.GetUserNameBySid(sid);

            // The result is true if the SID is already present under HKEY_USERS, or if loading
            // that user's hive succeeds.
            _checkedUserSids.Add(sid, _registry.ContainsKey(items[0], sid, true)
                || UserRegistryHives.Load(_registry, userName));

            return _checkedUserSids[sid];
        }

        /// <summary>
        /// Restores all snapshots of a type saved later than the given date.
        /// </summary>
        /// <param name="restoreType">The restore type.</param>
        /// <param name="newerThan">The date.</param>
        /// <returns>The result.</returns>
        private DefaultResponse RestoreAllSnapshots(RestoreType restoreType, DateTime newerThan)
        {
            // The list is fetched once and is not sorted here.
            var snapshots = GetSnapshots(new RestoreGetSnapshotsArgs { RestoreType = restoreType }).Snapshots;

            _logger.Debug("Restoring {Count} {RestoreType} snapshots till {NewerThan}", 
                snapshots.Count, restoreType, newerThan);

            // The list is walked from its last index down. If it is in creation order, this
            // restores newest first, so each Restore call finds no newer snapshot left to pull in.
            for (int i = snapshots.Count - 1; i >= 0; i--)
            {
                var snapshot = snapshots[i];

                if (!snapshot.Recoverable)
                {
                    _logger.Verbose("{RestoreType} snapshot {Id} is not restoreable", restoreType, snapshot.Id);
                    continue;
                }

                // Snapshots created before the installation date are left untouched.
                if (snapshot.CreationTime < newerThan)
                {
                    _logger.Verbose("Skipping {RestoreType} snapshots {Id}", restoreType, snapshot.Id);
                    continue;
                }

                _logger.Verbose("Restoring {RestoreType} snapshots {Id}", restoreType, snapshot.Id);

                // The nested Restore runs its own finally block, unloading hives and clearing the
                // SID cache after each snapshot. Its response is not checked.
                Restore(new RestoreSnapshotArgs { SnapshotId = snapshot.Id });
            }

            // The scheduled startup backend is cleared after all snapshots are processed, and a
            // default response is returned whatever happened.
            _scheduledStartupBackend.Clear();

            return new DefaultResponse();
        }

        /// <summary>
        /// Deletes all entries for a given snapshot after restoring it.
        /// </summary>
        /// <param name="snapshotId">The snapshot Id.</param>
        /// <param name="restoreType">Type of the restore.</param>
        /// <returns><c>true</c> if successful; otherwise, <c>false</c>.</returns>
        private bool DeleteRestoreSnapshot(Int32 snapshotId, RestoreType restoreType)
        {
            // The snapshot row is deleted first; if that fails, its entries and backup folders are
            // kept.
            if (!DeleteSnapshot(snapshotId))
                return false;

            if (!DeleteSnapshotEntries(snapshotId, restoreType))
                return false;

            // Delete backup folders
            var path = Path.Combine(_backupFilesPath, snapshotId.ToString());

            _fileSystemBackend.DeleteDirectory(path);

            path = Path.Combine(_backupRegistryPath, snapshotId.ToString());

            _fileSystemBackend.DeleteDirectory(path);

            return true;
        }

        /// <summary>
        /// Deletes the snapshot itself.
        /// </summary>
        /// <param name="snapshotId">The snapshot Id.</param>
        /// <returns><c>true</c> if successful; otherwise, <c>false</c>.</returns>
        private bool DeleteSnapshot(Int32 snapshotId)
        {
            _logger.Debug("Delete snapshot with id = {SnapshotId}", snapshotId);

            // A false result is logged and returned to the caller.
            var deleted = GetDatabase().Delete<RestoreSnapshot>(RestoreSnapshotsTableName, item => item.Id == snapshotId);

            ReleaseDatabase(true);

            if (!deleted)
            {
                _logger.Error("Failed to delete a restore snapshots");
            }

            return deleted;
        }

        /// <summary>
        /// Deletes all entries linked to the given snapshot.
        /// </summary>
        /// <param name="snapshotId">The snapshot Id.</param>
        /// <param name="restoreType">Type of the restore.</param>
        /// <returns><c>true</c> if successful; otherwise, <c>false</c>.</returns>
        private bool DeleteSnapshotEntries(Int32 snapshotId, RestoreType restoreType)
        {
            _logger.Debug("Delete snapshot entries belonged to snapshot with id = {SnapshotId} and restore type = {RestoreType}", 
                snapshotId, restoreType);

            // Every restore type other than BootItem is deleted from the registry table.
            bool deleted = restoreType != RestoreType.BootItem
                ? GetDatabase().Delete<RegistryRestoreItem>(RegistryRestoreItemsTableName, item => item.SnapshotId == snapshotId)
                : GetDatabase().Delete<BootRestoreItem>(BootRestoreItemsTableName, item => item.SnapshotId == snapshotId);

            ReleaseDatabase(true);

            if (!deleted)
            {
                _logger.Error("Could not delete restore snapshots data");
            }

            return deleted;
        }

        /// <summary>
        /// Makes a backup copy of the boot item.
        /// </summary>
        /// <param name="item">The boot item</param>
        /// <param name="snapshotId">The Id of the <see cref="RestoreSnapshot"/></param>
        private BootStoreItem BackupItem(BootStoreItem item, long snapshotId)
        {
            // A clone is modified so that the caller's item stays unchanged.
            var newItem = item.Clone();

            switch (item.Kind)
            {
                case BootStoreItemKind.RunItem:
                    // The clone's path is rewritten to the local-machine Run key, and the jump to
                    // SchedulerTask returns it.
                    newItem.SystemPath = _startupChangeHelper.LocalMachineRun;
                    goto case BootStoreItemKind.SchedulerTask;

                case BootStoreItemKind.RunOnceItem:
                    newItem.SystemPath = _startupChangeHelper.CurrentUserRun;
                    goto case BootStoreItemKind.SchedulerTask;

                case BootStoreItemKind.StartupFile:
                case BootStoreItemKind.TaskbarFile:
                    string filesBackupDir = GetBackupPath(_backupFilesPath, snapshotId);

                    // SystemRestore is preferred as the source when set; otherwise the file at
                    // SystemPath is copied. The original file is left in place.
                    var source = string.IsNullOrEmpty(item.SystemRestore) ? item.SystemPath : item.SystemRestore;

                    if (_fileSystemBackend.CopyFile(source, Path.Combine(filesBackupDir, newItem.SystemEntry), true,
                        FileOptions.Overwrite))
                    {
                        newItem.SystemRestore = Path.Combine(filesBackupDir, newItem.SystemEntry);

                        goto case BootStoreItemKind.SchedulerTask;
                    }

                    // Reached only when the copy fails; AddItem turns this into an Error response.
                    throw new Exception("can't backup file startup item");

                case BootStoreItemKind.ServiceRegistryKey:
                    string itemBackupDir = Path.Combine(BootOptimizerDefinitions.RegistryKeyServicesBackup, item.SystemEntry);

                    // The service key is moved into the backup location, not copied.
                    if (_registry.MoveKey(Path.Combine(item.SystemPath, item.SystemEntry), true, itemBackupDir, false, true))
                    {
                        newItem.SystemRestore = Path.Combine(BootOptimizerDefinitions.RegistryKeyServicesBackup, item.SystemEntry);

                        goto case BootStoreItemKind.SchedulerTask;
                    }

                    throw new Exception("can't backup service registry key");

                case BootStoreItemKind.SchedulerTask:
                    return newItem;

                default:
                    // Kinds not listed above throw, so AddItem stores nothing for them.
                    throw new Exception($"BootStoreItem.Kind: {item.Kind} is not supported by RestoreService");
            }
        }

        /// <summary>
        /// Gets the backup path for the given snapshot.
        /// </summary>
        /// <param name="storagePath">The path to where the backup should be stored.</param>
        /// <param name="snapshotId">The snapshot to backup.</param>
        /// <returns>The full path where the backup shold be stored.</returns>
        private string GetBackupPath(string storagePath, Int64 snapshotId)
        {

            // Example: a storage path ending in "Removed Startup Entries" with id 42 gives
            // "...\Removed Startup Entries\42".
            var snapShotDir = Path.Combine(storagePath, snapshotId.ToString());

            if (!_fileSystemBackend.DirectoryExists(snapShotDir))
            {
                // A new folder gets a restricted ACL at creation; an existing one is returned as
                // it is.
                _fileSystemBackend.CreateDirectory(snapShotDir);
                FileSystemSecurityHelper.RestrictAcl(snapShotDir);
            }

            return snapShotDir;
        }

        #endregion
    }
}
