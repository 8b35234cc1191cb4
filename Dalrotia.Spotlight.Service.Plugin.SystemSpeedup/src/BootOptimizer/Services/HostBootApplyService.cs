/*
 * Applies startup-item optimizations, either one item at a time in the caller's thread or as a
 * batch on a background task, and reports progress and completion. The batch run first checks the
 * PcSpeedup license and creates a restore snapshot. For each requested item it reads the Active
 * store record, merges it with any Passive copy, records it in the snapshot, changes the startup
 * state through the backend and writes the result to the Passive store. It then adjusts file
 * permissions, refreshes scheduled startup and sets registry flags. `_isBusy`, `_stage` and the
 * cancellation source are shared between the background task, `Cancel` and `GetStatus`.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Backend;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Events;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer;
using Dalrotia.Spotlight.Service.Plugin.Interface.Worker;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.Backend;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.CollectionItems;
using DryIocAttributes;
using Serilog;
using Microsoft.Win32;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.Services
{
    /// <summary>
    /// Exported as an IBootApplyServiceHost; AppendNotKeyed adds this registration next to any
    /// existing export instead of replacing it.
    /// </summary>
    [ExportEx(typeof(IBootApplyServiceHost), IfAlreadyExported.AppendNotKeyed)]
    public sealed class HostBootApplyService : HostBaseService, IBootApplyServiceHost
    {
        private readonly IBootStoreServiceHost _bootStoreService;
        private readonly IRestoreService _restoreService;
        private readonly IBootApplyBackend _bootApplyBackend;
        private readonly IRegistry _registry;
        private readonly IScheduledStartupBackend _scheduledStartupBackend;
        private readonly ILicenseFeatureProvider _licenseFeatureProvider;
        private readonly IResolverLoggerFactory _resolverLoggerFactory;
        private readonly ScheduledStartupFallback _scheduledStartupFallback;
        private readonly ILogger _logger;

        /// <summary>
        /// Raised with two flags: the first is true only when the run reached the Finished stage,
        /// the second reflects whether cancellation was requested. The license check raises it with
        /// both false.
        /// </summary>
        public event BootApplyFinishedEventHandler Finished;

        /// <summary>
        /// Guards Optimize against overlapping runs. It is set before the task starts and cleared
        /// only in the continuation.
        /// </summary>
        private bool _isBusy;
        /// <summary>
        /// A new source is created for each Optimize run; Cancel signals it and the loop and stage
        /// checks poll it.
        /// </summary>
        private CancellationTokenSource _optimizeCancellationTokenSource;

        /// <summary>
        /// Read by GetStatus to derive progress; written by Optimize, Cancel and the background
        /// task.
        /// </summary>
        private BootOptimizationStage _stage;

        public HostBootApplyService(IHostCommunicationService communicationService, IBootStoreServiceHost bootStoreService, IRestoreService restoreService, 
            IBootApplyBackend bootApplyBackend, IRegistry registry, IScheduledStartupBackend scheduledStartupBackend, ILicenseFeatureProvider licenseFeatureProvider, 
            IResolverLoggerFactory resolverLoggerFactory, ScheduledStartupFallback scheduledStartupFallback)
            : base(communicationService)
        {
            _logger = LoggerFactory.GetLogger<HostBootApplyService>();
            _bootStoreService = bootStoreService;
            _restoreService = restoreService;
            _bootApplyBackend = bootApplyBackend;
            _registry = registry;
            _scheduledStartupBackend = scheduledStartupBackend;
            _licenseFeatureProvider = licenseFeatureProvider;
            _resolverLoggerFactory = resolverLoggerFactory;
            _scheduledStartupFallback = scheduledStartupFallback;
        }

        /// <summary>
        /// The client-side contract type that is handed to the base class.
        /// </summary>
        protected override Type ClientServiceType => typeof(IBootApplyServiceClient);

        #region IBootApplyServiceHost

        /// <summary>
        /// Changes a single item synchronously, with no busy check, license check or restore
        /// snapshot, and without writing the Passive store record. It returns NotOk when the
        /// backend change fails.
        /// </summary>
        public DefaultResponse OptimizeItem(BootApplyOptimizeItemArgs args)
        {
            var response = new DefaultResponse { Response = EResponse.NotOk };
            // Paired with the EndUpdate in the finally block, so the update bracket is closed even
            // on the early NotOk return.
            _bootStoreService.BeginUpdate(new BootStoreBeginEndUpdateArgs { Location = BootStoreLocation.Passive });
            try
            {
                _bootApplyBackend.SetSessionId(args.SessionId);
                if (!ApplyChange(args.Item))
                {
                    return response;
                }

                // Update reports whether the item is managed by the scheduler; SetupStarter turns
                // that into the ScheduledStartup registry flag.
                var managedByScheduler = _scheduledStartupBackend.Update(new List<IStartupItemBase>
                {
                    StartupItemBase.FromBootStoreItem(args.Item)
                });
                SetupStarter(managedByScheduler);

                response.Response = EResponse.Ok;
            }
            finally
            {
                _bootStoreService.EndUpdate(new BootStoreBeginEndUpdateArgs { Location = BootStoreLocation.Passive});
            }

            return response;
        }

        #endregion

        #region IBootApplyServiceBase

        /// <summary>
        /// Returns immediately: InProgress when a run is active, LicenseRequired without the
        /// PcSpeedup feature, otherwise Ok once the work is queued. The real outcome arrives
        /// through Finished and GetStatus.
        /// </summary>
        public DefaultResponse Optimize(BootApplyOptimizeArgs args)
        {
            if (_isBusy)
            {
                _logger.Warning("Boot Optimization is already in progress");
                return new DefaultResponse {Response = EResponse.InProgress};
            }

            // Reset before the license check so a stage left over from an earlier run is not
            // reported.
            _stage = BootOptimizationStage.NotStarted;
            var applyWithoutLicense = !_licenseFeatureProvider.HasFeature(LicenseFeature.PcSpeedup);
            if (applyWithoutLicense)
            {
                Finished?.Invoke(false, false);
                return new DefaultResponse { Response = EResponse.LicenseRequired };
            }

            _isBusy = true;
            _bootApplyBackend.SetSessionId(args.SessionId);
            _optimizeCancellationTokenSource = new CancellationTokenSource();
            // If the token is already cancelled when the task is scheduled, the body never runs.
            // The ContinueWith below has no options, so it still runs, clears `_isBusy` and raises
            // Finished.
            Task.Run(() =>
                {
                    // The snapshot comes first because PrepareItemToChange adds each item's prior
                    // record to it before changing anything. If this fails the stage stays
                    // NotStarted and Finished reports false.
                    var response = _restoreService.NewSnapshot(new RestoreNewSnapshotArgs
                    {
                        SessionId = args.SessionId,
                        RestoreType = RestoreType.StartupItem,
                        Origin = args.Origin
                    });
                    if (response.Response != EResponse.Ok)
                    {
                        _logger.Error("Optimizing startup items failed: can't create a restore snapshot");
                        return;
                    }

                    // Set by OptimizeStartupItems when at least one applied change matches the
                    // store's recommended state.
                    var anyPositiveChanges = false;

                    // Cancellation is polled between stages; returning early leaves a non-Finished
                    // stage, which the continuation turns into NotStarted.
                    if (_optimizeCancellationTokenSource.Token.IsCancellationRequested)
                    {
                        return;
                    }

                    _stage = BootOptimizationStage.OptimizingStartupItems;
                    if (!OptimizeStartupItems(args.Items, response.SnapshotId, ref anyPositiveChanges))
                    {
                        return;
                    }

                    // These steps run even when no item was changed.
                    _stage = BootOptimizationStage.PostOptimizing;
                    AdjustPermissionsForStarter();
                    _scheduledStartupFallback.SetUp();
                    // Runs after OptimizeStartupItems, which may have written ScheduledStartup as
                    // 0 through SetupStarter; in that case this call only logs a warning and
                    // registers nothing.
                    UpdateScheduledStartup();

                    if (_optimizeCancellationTokenSource.Token.IsCancellationRequested)
                    {
                        return;
                    }

                    _stage = BootOptimizationStage.FinalAdjustments;
                    if (anyPositiveChanges)
                    {
                        // Written only when a recommended change was applied; this method never
                        // clears the value.
                        _registry.SetValue(BootOptimizerDefinitions.RegKey, "Optimized", 1, RegistryValueKind.DWord);
                    }

                    _stage = BootOptimizationStage.Finished;
                }, _optimizeCancellationTokenSource.Token)
                .ContinueWith(onFinish =>
                {
                    // Any stage other than Finished becomes NotStarted. This includes
                    // UserCancelRequested and a stage reached before the body threw. Example: a
                    // cancel during the item loop makes OptimizeStartupItems return false, so
                    // Finished(false, true) is raised.
                    _isBusy = false;
                    if (_stage != BootOptimizationStage.Finished)
                    {
                        _stage = BootOptimizationStage.NotStarted;
                    }

                    Finished?.Invoke(_stage == BootOptimizationStage.Finished, _optimizeCancellationTokenSource.IsCancellationRequested);
                });
            return new DefaultResponse { Response = EResponse.Ok };
        }

        /// <summary>
        /// Does nothing when idle. Exceptions from signalling the source are swallowed, for example
        /// when it was already disposed.
        /// </summary>
        public void Cancel()
        {
            if (!_isBusy)
            {
                return;
            }

            // Makes GetStatus report UserCancelRequest while the task is still unwinding.
            _stage = BootOptimizationStage.UserCancelRequested;
            try
            {
                _optimizeCancellationTokenSource.Cancel();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Progress is 10 only while items are being optimized, 100 at Finished and 0 for every
        /// other stage, including PostOptimizing and FinalAdjustments.
        /// </summary>
        public BootOptimizerCommandStatusResponse GetStatus()
        {
            float progress;
            switch (_stage)
            {
                case BootOptimizationStage.OptimizingStartupItems:
                    progress = 10;
                    break;
                case BootOptimizationStage.Finished:
                    progress = 100;
                    break;
                default:
                    progress = 0;
                    break;
            }

            var response = new BootOptimizerCommandStatusResponse {Stage = _stage, Progress = progress};
            if (_isBusy)
            {
                response.Response = _stage == BootOptimizationStage.UserCancelRequested ? EResponse.UserCancelRequest : EResponse.InProgress;
            }
            else
            {
                // Once idle the response is Finished even after a failed or cancelled run, so
                // callers must inspect Stage to tell success apart.
                response.Response = EResponse.Finished;
            }

            return response;
        }

        public void Dispose()
        {
            // Only the most recent run's source is disposed.
            _optimizeCancellationTokenSource?.Dispose();
        }

        #endregion

        private void UpdateScheduledStartup()
        {
            // A missing value reads as 1, so scheduled startup is on unless the value is
            // explicitly 0.
            if (_registry.ReadInteger(BootOptimizerDefinitions.RegKey, "ScheduledStartup", 1) == 0)
            {
                _logger.Warning("Scheduled startup is disabled");
                return;
            }

            _logger.Verbose("Scheduled startup removing invalid entries");
            _scheduledStartupBackend.RemoveInvalidEntries();

            _logger.Verbose("Scheduled startup updating entries");
            // Registers the service worker with the SecurityTestScheduledStartup task id. The
            // executable path is quoted so spaces in it do not split the command line.
            var newStartupItems = new List<IStartupItemBase>()
            {
                new RegistryStartupItem()
                {
                    Title = "SecurityTestScheduler",
                    Value = $"\"{ProductDefinitions.ServiceWorkerPath}\" {WorkerTaskId.SecurityTestScheduledStartup}"
                }
            };
            _scheduledStartupBackend.Update(newStartupItems);
        }

        /// <summary>
        /// Grants authenticated users read/write access to the session directory, the StartupItems
        /// database in the application path and the worker's log files.
        /// </summary>
        private void AdjustPermissionsForStarter()
        {
            // This is used by starter, enable write access for startup state
            var extraAccessSid = WellKnownSidType.AuthenticatedUserSid;
            FileSystemSecurityHelper.GrantReadWriteAccess(UserModeHelper.FullSessionDir, extraAccessSid);

            // The file must be accessible for StarterProvider
            var startupItemsDbPath =
                Path.Combine(ProductDefinitions.AppPath,
                    $"{ResultItemType.StartupItems}.db");
            FileSystemSecurityHelper.GrantReadWriteAccess(startupItemsDbPath, extraAccessSid);

            // <productLogFile>.log is used for configuration and logs
            var serviceWorkerFileNameWithoutExtension = Path.GetFileNameWithoutExtension(ProductDefinitions.ServiceWorkerFileName);
            // Matches log files whose names start with the worker file name without its extension;
            // for example, a worker named Worker.exe matches Worker*.log.
            var productLogFiles = Directory.GetFiles(ProductDefinitions.LogFilePath, serviceWorkerFileNameWithoutExtension + "*.log");
            foreach (var productLogFile in productLogFiles)
            {
                FileSystemSecurityHelper.GrantReadWriteAccess(productLogFile, extraAccessSid);
            }
        }

        /// <summary>
        /// Returns false only when the backend rejects the change. An item whose current state is
        /// Deleted skips the backend call and counts as success.
        /// </summary>
        private bool ApplyChange(BootStoreItem item)
        {
            var itemToChange = StartupItemBase.FromBootStoreItem(item);
            _logger.Verbose("Changing boot item {Title} from state {CurrentState} to {OptimizedState}",
                itemToChange.Title, itemToChange.CurrentState, itemToChange.OptimizedState);

            if (itemToChange.CurrentState != BootStoreItemState.Deleted &&
                !_bootApplyBackend.ChangeStartupState(itemToChange))
            {
                return false;
            }

            if (itemToChange is IFileStartupItem fileStartupItem)
            {
                // Mutates the caller's store item, so later Passive store writes carry the backup
                // file of a file-based item.
                item.SystemRestore = fileStartupItem.BackupFile;
            }

            return true;
        }

        /// <summary>
        /// Returns false only on cancellation. Items that fail preparation or ApplyChange are
        /// skipped and the loop continues. An empty list returns true without opening a store
        /// update.
        /// </summary>
        private bool OptimizeStartupItems(List<BootApplyOptimizeItem> items, int snapshotId, ref bool anyPositiveChanges)
        {
            using var logger = _resolverLoggerFactory.CreateLogger("OptimizerStartup", true);
            if (!items.Any())
            {
                return true;
            }

            _bootStoreService.BeginUpdate(new BootStoreBeginEndUpdateArgs {Location = BootStoreLocation.Passive});
            try
            {
                var changedItems = new List<IStartupItemBase>();
                foreach (var item in items)
                {
                    long optimizedItemId = -1;
                    var isRecommended = false;

                    var itemToChange = PrepareItemToChange(item, snapshotId, ref optimizedItemId, ref isRecommended);
                    if (itemToChange == null)
                    {
                        continue;
                    }

                    // Checked after PrepareItemToChange, so the current item's restore entry has
                    // already been added when the run aborts.
                    if (_optimizeCancellationTokenSource.Token.IsCancellationRequested)
                    {
                        return false;
                    }

                    // Read before ApplyChange, which can overwrite SystemRestore. A non-empty
                    // earlier value is put back on the rebuilt FileStartupItem.
                    var backupFile = itemToChange.SystemRestore;
                    if (ApplyChange(itemToChange))
                    {
                        var newChangedItem = StartupItemBase.FromBootStoreItem(itemToChange);
                        if (newChangedItem is FileStartupItem fileStartupItem && !string.IsNullOrEmpty(backupFile))
                        {
                            fileStartupItem.BackupFile = backupFile;
                        }

                        changedItems.Add(newChangedItem);
                        // The Passive record is written only after the backend change succeeded.
                        UpdateBootStore(itemToChange, optimizedItemId);

                        if (isRecommended)
                        {
                            anyPositiveChanges = true;
                        }

                        logger.ResolveStartup(itemToChange.Kind.ToString(), itemToChange.Title, itemToChange.OriginalState.ToString(), itemToChange.OptimizedState.ToString());
                    }
                }

                if (changedItems.Any())
                {
                    // The scheduler is updated once for the whole batch, and only when something
                    // changed.
                    var managedByScheduler = _scheduledStartupBackend.Update(changedItems);
                    SetupStarter(managedByScheduler);
                }
            }
            finally
            {
                _bootStoreService.EndUpdate(new BootStoreBeginEndUpdateArgs {Location = BootStoreLocation.Passive});
            }

            return true;
        }

        /// <summary>
        /// Returns null, so the item is skipped, when the Active record is missing or the restore
        /// service rejects it. A negative Passive id means no Passive copy exists, as the &gt;= 0
        /// checks show.
        /// </summary>
        private BootStoreItem PrepareItemToChange(BootApplyOptimizeItem item, int snapshotId, ref long optimizedItemId, ref bool isRecommended)
        {
            var bootStoreItem = _bootStoreService.GetItem(new BootStoreGetDeleteArgs { Location = BootStoreLocation.Active, ItemId = item.Id }).Item;
            if (bootStoreItem == null)
            {
                _logger.Error("Can't optimize startup item with id {Id}: item not found in db", item.Id);
                return null;
            }

            // Check if the optimized state of this item is in Passive location
            optimizedItemId = _bootStoreService.GetItemIdForKey(new BootStoreGetItemForIdArgs { Location = BootStoreLocation.Passive, ItemKey = bootStoreItem.Key }).ItemId;
            var itemToChange = GetItemToChange(bootStoreItem, optimizedItemId);

            // Computed before the states are overwritten. If the store recommends state S and the
            // request asks for S, this is true; any other requested state gives false.
            isRecommended = bootStoreItem.OptimizedState == item.NewState;
            if (optimizedItemId >= 0)
            {
                // With an existing Passive copy, the original state from the Active record is
                // kept, so repeated optimizations still restore to the first known state.
                itemToChange.OriginalState = bootStoreItem.OriginalState;
            }
            itemToChange.OptimizedState = item.NewState;

            // The Active record is given the chosen Id and states before it goes into the restore
            // snapshot. It may be the same object as itemToChange.
            bootStoreItem.Id = itemToChange.Id;
            bootStoreItem.OptimizedState = itemToChange.OptimizedState;
            bootStoreItem.OriginalState = itemToChange.OriginalState;
            if (_restoreService.AddItem(new BootRestoreAddArgs { SnapshotId = snapshotId, Item = bootStoreItem }).Response != EResponse.Ok)
            {
                return null;
            }

            return itemToChange;
        }

        /// <summary>
        /// Passive ids of 0 or above mean a record exists. Requesting Unknown with an existing
        /// record deletes it from Passive. Otherwise the record is updated when it exists and added
        /// when it does not, which includes adding an Unknown entry. Failures are only logged.
        /// </summary>
        private void UpdateBootStore(BootStoreItem itemToChange, long optimizedItemId)
        {
            if (itemToChange.OptimizedState == BootStoreItemState.Unknown && optimizedItemId >= 0) // Reset
            {
                var deleteArgs = new BootStoreGetDeleteArgs { Location = BootStoreLocation.Passive, ItemId = itemToChange.Id };
                if (_bootStoreService.DeleteItem(deleteArgs).Response != EResponse.Ok)
                {
                    _logger.Error("Can't delete BootStoreItem with id={OptimizedItemId} after changing it", optimizedItemId);
                }
            }
            else
            {
                var args = new BootStoreAddUpdateArgs { Location = BootStoreLocation.Passive, Item = itemToChange };
                var response = optimizedItemId >= 0 ? _bootStoreService.UpdateItem(args).Response : _bootStoreService.AddItem(args).Response;
                if (response != EResponse.Ok)
                {
                    _logger.Error("Can't add/update BootStoreItem with id={OptimizedItemId} after changing it", optimizedItemId);
                }
            }
        }

        /// <summary>
        /// Starts from the Active record and loads the Passive copy when one was found. A missing
        /// Passive copy falls back to the Active record; the reset id only affects this method.
        /// </summary>
        private BootStoreItem GetItemToChange(BootStoreItem foundItem, long optimizedItemId)
        {
            // If the item has another optimized state in Passive location, replace it
            var itemToChange = foundItem;
            if (optimizedItemId >= 0)
            {
                var optimizedItem = _bootStoreService.GetItem(new BootStoreGetDeleteArgs { Location = BootStoreLocation.Passive, ItemId = optimizedItemId }).Item;
                if (optimizedItem != null)
                {
                    itemToChange = optimizedItem;
                }
                else
                {
                    _logger.Error("Can't check optimized startup item with id {OptimizedItemId}: item not found in db", optimizedItemId);
                    optimizedItemId = -1;
                }
            }

            // When the Passive copy's optimized state differs from the Active original state, the
            // Active record is used with the Passive Id, so the later update overwrites that
            // Passive row. This also changes the caller's Active record Id.
            if (optimizedItemId >= 0 && itemToChange.OptimizedState != foundItem.OriginalState)
            {
                var optimizedItemDbId = itemToChange.Id;
                itemToChange = foundItem;
                itemToChange.Id = optimizedItemDbId;
            }

            return itemToChange;
        }

        /// <summary>
        /// Scheduler-managed changes make sure ScheduledStartup is 1, writing only when the stored
        /// value, which defaults to 1, is different. Otherwise 0 is written, which makes later
        /// UpdateScheduledStartup calls skip registration.
        /// </summary>
        private void SetupStarter(bool managedByScheduler)
        {
            if (managedByScheduler)
            {
                if (_registry.ReadInteger(BootOptimizerDefinitions.RegKey, "ScheduledStartup", Convert.ToInt32("1")) == 1)
                {
                    return;
                }

                _registry.SetValue(BootOptimizerDefinitions.RegKey, "ScheduledStartup", 1, RegistryValueKind.DWord);
            }
            else
            {
                _registry.SetValue(BootOptimizerDefinitions.RegKey, "ScheduledStartup", 0, RegistryValueKind.DWord);
            }
        }
    }
}
