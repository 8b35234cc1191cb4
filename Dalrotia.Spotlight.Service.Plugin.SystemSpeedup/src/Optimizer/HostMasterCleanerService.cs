/*
 * Runs a one-shot background cleanup as a state machine advanced by events from other host
 * services. Start asks the result-items service for category counts, and that answer leads to a
 * restore snapshot and a repair run. When repair reports Finished, checked items in the APPS
 * category are reset through the boot-apply service. Each step subscribes to the next service's
 * event just before calling it and unsubscribes once the awaited answer arrives, while Cancel and
 * GetStatus read and change the same state field the callbacks advance.
 */
using System;
using System.Linq;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Events;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.Optimizer;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Optimizer
{
    /// <summary>
    /// Exported through DryIoc attributes under IMasterCleanerServiceHost, so the container
    /// supplies the constructor's dependencies.
    /// </summary>
    [ExportEx(typeof(IMasterCleanerServiceHost))]
    public class HostMasterCleanerService : HostBaseService, IMasterCleanerServiceHost
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<HostMasterCleanerService>();
        private readonly IOptimizerCleanerService _repairService;
        private readonly IRestoreService _restoreService;
        private readonly IResultItemsServiceHost _resultItemsService;
        private readonly IBootApplyServiceHost _bootApplyService;
        private readonly ILicenseFeatureProvider _licenseFeatureProvider;
        /// <summary>
        /// One instance is reused for every run: Start resets its fields, and the same reference is
        /// passed to each ProgressChanged listener, so listeners holding it see later changes.
        /// </summary>
        private readonly MasterCleanerProgressArgs _progress = new MasterCleanerProgressArgs();

        private int _sessionId;
        /// <summary>
        /// Sum of ItemsChecked over ServiceBoot-backed categories, taken from the category answer;
        /// it decides whether the boot step runs and is added to IssuesFixed when that step ends.
        /// </summary>
        private long _checkedBootItemsCount;
        /// <summary>
        /// Starting and InProgress count as busy; Cancelling and Finished are resolved by the
        /// callbacks, not by Cancel.
        /// </summary>
        private CleanerState _state = CleanerState.Initial;

        public event EventHandler<MasterCleanerProgressArgs> ProgressChanged;

        protected override Type ClientServiceType => typeof(IMasterCleanerServiceClient);

        public HostMasterCleanerService(
            IHostCommunicationService communicationService,
            IOptimizerCleanerService repairService,
            IRestoreService restoreService,
            IResultItemsServiceHost resultItemsService,
            IBootApplyServiceHost bootApplyService,
            ILicenseFeatureProvider licenseFeatureProvider)
            : base(communicationService)
        {
            _repairService = repairService;
            _restoreService = restoreService;
            _resultItemsService = resultItemsService;
            _bootApplyService = bootApplyService;
            _licenseFeatureProvider = licenseFeatureProvider;
            // Every local ProgressChanged raise is forwarded to the client as an event named
            // ProgressChanged.
            ProgressChanged += (sender, response) => SendEvent(nameof(ProgressChanged), response);
        }

        public DefaultResponse Start(MasterServiceStartArgs args)
        {
            // Only Initial or Finished allow a new run; a pending cancel must first be resolved to
            // Finished by a callback.
            if (IsBusy() || _state == CleanerState.Cancelling)
            {
                _logger.Warning("Cannot start cleanup in state {State}", _state);
                return new DefaultResponse { Response = EResponse.Error };
            }

            // Clears the previous run's figures so GetStatus and listeners do not report stale
            // numbers.
            _progress.Status = EResponse.Running;
            _progress.Progress = 0;
            _progress.IssuesFixed = 0;
            _progress.SpaceFreed = 0;
            _state = CleanerState.Starting;
            _sessionId = args.SessionId;
            // When the provider reports this feature the query asks for Subset None, otherwise for
            // All.
            var basicOnly =
                _licenseFeatureProvider.HasFeature(LicenseFeature.BasicAppOptimizations);
            // Subscribing before the call means an answer raised while QueryCategories is still
            // running is not missed.
            _resultItemsService.QueryCategoriesFinished += OnQueryCategoriesFinished;
            var categoriesResult = _resultItemsService.QueryCategories(new QueryCategoriesArgs
            {
                Subset = basicOnly ? CategoriesSubset.None : CategoriesSubset.All
            });
            // A null result counts as failure; the handler is detached so a late answer cannot
            // start cleaning.
            if (categoriesResult?.Response != EResponse.Ok)
            {
                _logger.Error("ResultItemsService.QueryCategories returned Error");
                _resultItemsService.QueryCategoriesFinished -= OnQueryCategoriesFinished;
                _state = CleanerState.Finished;
                return new DefaultResponse { Response = EResponse.Error };
            }

            return new DefaultResponse { Response = EResponse.Ok };
        }

        public DefaultResponse Cancel()
        {
            if (!IsBusy())
            {
                _logger.Error("Cannot cancel cleanup in state {State}", _state);
                return new DefaultResponse { Response = EResponse.None };
            }

            // During Starting this only marks the state: OnQueryCategoriesFinished then ends the
            // run without repairing, though CancelRepair is still called here.
            _state = CleanerState.Cancelling;
            _repairService.CancelRepair();
            return new DefaultResponse { Response = EResponse.Ok };
        }

        public MasterServiceStatusResponse<MasterCleanerStatistics> GetStatus()
        {
            return new MasterServiceStatusResponse<MasterCleanerStatistics>
            {
                Response = GetCurrentState(),
                Statistics = new MasterCleanerStatistics
                {
                    Progress = _progress.Progress,
                    Items = _progress.IssuesFixed,
                    Size = _progress.SpaceFreed
                }
            };
        }

        /// <summary>
        /// Initial also maps to Finished, so a client polling before any run sees it as idle.
        /// </summary>
        private EResponse GetCurrentState()
        {
            if (IsBusy())
                return EResponse.Running;
            if (_state == CleanerState.Cancelling)
                return EResponse.RunningCancel;
            return EResponse.Finished;
        }

        private bool IsBusy() => (_state == CleanerState.Starting || _state == CleanerState.InProgress);

        private void OnQueryCategoriesFinished(object sender, QueryCategoriesResponseArgs e)
        {
            // Detached first so the handler runs once per Start.
            _resultItemsService.QueryCategoriesFinished -= OnQueryCategoriesFinished;
            // Example: categories with ServiceBoot 3 checked and others 10 and 5 give 3 boot items
            // and 18 in total.
            _checkedBootItemsCount = e.Categories.Sum(item => item.Backend == ResultItemBackend.ServiceBoot
                ? item.ItemsChecked
                : 0);
            var checkedAllItemsCount = e.Categories.Sum(item => item.ItemsChecked);
            _logger.Debug("MasterCleaner checked items: {CheckedAllItemsCount}", checkedAllItemsCount);
            // A cancel during Starting ends here as Finished, which lets Start run again.
            if (_state == CleanerState.Cancelling)
            {
                _state = CleanerState.Finished;
            }
            else if (checkedAllItemsCount > 0)
            {
                _state = CleanerState.InProgress;
                StartCleaning();
            }
            else
            {
                _logger.Error("Nothing found to clean.");
                _state = CleanerState.Finished;
            }
        }

        private void StartCleaning()
        {
            // A restore snapshot is taken before any change; if it fails the run ends without
            // repair starting and without progress being raised.
            var snapshot = _restoreService.NewSnapshot(new RestoreNewSnapshotArgs
            {
                SessionId = _sessionId,
                Origin = ChangeOrigin.BackgroundTask,
                RestoreType = RestoreType.TuneUp
            });
            if (snapshot?.Response != EResponse.Ok)
            {
                _logger.Error("Cannot create snapshot for Optimizer cleanup with sessionId: {SessionId}",_sessionId);
                _state = CleanerState.Finished;
                return;
            }

            // Both handlers are attached before StartRepair so no early progress or state change
            // is lost.
            _repairService.ProgressChanged += OnRepairServiceProgressChanged;
            _repairService.NewState += RepairServiceOnFinished;

            _repairService.StartRepair(new RepairStartRepairArgs
            {
                SnapshotId = snapshot.SnapshotId,
                SessionId = _sessionId
            });
        }

        private void RepairServiceOnFinished(object sender, CleanerStatusEventArgs args)
        {
            _logger.Debug("Repair service finished with {Status}, BootItemsCount {CheckedBootItemsCount}",
                args.Status, _checkedBootItemsCount);
            // Any other status leaves both handlers attached, so this waits for a later Finished.
            if (args.Status != EResponse.Finished)
            {
                return;
            }

            _repairService.ProgressChanged -= OnRepairServiceProgressChanged;
            _repairService.NewState -= RepairServiceOnFinished;

            // The boot branch reports repair figures while Status is still Running; the final
            // status is set in BootApplyServiceOnFinished.
            if (_checkedBootItemsCount > 0)
            {
                ReportProgress(args);
                OptimizeBootItems();
            }
            else
            {
                _state = CleanerState.Finished;
                _progress.Status = EResponse.Finished;
                ReportProgress(args);
            }
        }

        private void OptimizeBootItems()
        {
            _logger.Debug("Optimizing boot items");
            _resultItemsService.QueryItemsFinished += ResultItemsServiceOnQueryItemsFinished;
            _resultItemsService.QueryItems(new CategoryArgs {CategoryId = "APPS"});
        }

        private void ResultItemsServiceOnQueryItemsFinished(object sender, QueryCategoryItemsResponseArgs e)
        {
            _logger.Debug("Query items by result items service finished");
            // Answers to other categories' queries (the UI's details pages) are left for their
            // askers; the handler waits for the APPS answer.
            if (e.CategoryId != "APPS")
            {
                return;
            }
            _resultItemsService.QueryItemsFinished -= ResultItemsServiceOnQueryItemsFinished;
            // Evaluated lazily by ToList below; each checked APPS item is cast to BootResultItem,
            // so an item of another type throws InvalidCastException.
            var checkedItems = e.Items.Where(it => it.Checked);
            _bootApplyService.Finished += BootApplyServiceOnFinished;
            _bootApplyService.Optimize(new BootApplyOptimizeArgs
            {
                Items = checkedItems.Select(item => new BootApplyOptimizeItem
                {
                    Id = ((BootResultItem) item).BootStoreId,
                    NewState = BootStoreItemState.ResetOptimization
                }).ToList(),
                Origin = ChangeOrigin.BackgroundTask,
                SessionId = _sessionId
            });
        }

        private void BootApplyServiceOnFinished(bool optimized, bool cancelled)
        {
            _logger.Debug("Boot apply service finished");
            _bootApplyService.Finished -= BootApplyServiceOnFinished;
            // The optimized and cancelled flags are not read: the run finishes at 100 percent
            // either way.
            _progress.Progress = 100.0;
            // Adds to the repair count last set by ReportProgress, e.g. 12 repaired plus 3 boot
            // items gives 15.
            _progress.IssuesFixed += _checkedBootItemsCount;
            _state = CleanerState.Finished;
            _progress.Status = EResponse.Finished;
            ProgressChanged?.Invoke(this, _progress);
        }

        private void OnRepairServiceProgressChanged(object sender, CleanerStatusEventArgs args)
        {
            ReportProgress(args);
        }

        private void ReportProgress(CleanerStatusEventArgs args)
        {
            // The 100.0 makes the division floating-point; e.g. 30 repaired of 120 checked gives
            // 25.0, and zero checked gives 0 instead of dividing by zero.
            _progress.Progress = args.CheckedRepairItems > 0
                ? 100.0 * args.TotalRepairedItems / args.CheckedRepairItems
                : 0;
            _progress.IssuesFixed = args.TotalRepairedItems;
            _progress.SpaceFreed = args.TotalRepairedSize;
            ProgressChanged?.Invoke(this, _progress);
        }

        /// <summary>
        /// Starting covers the category query, InProgress covers repair and boot optimization.
        /// </summary>
        private enum CleanerState
        {
            Initial,
            Starting,
            InProgress,
            Cancelling,
            Finished
        }
    }
}
