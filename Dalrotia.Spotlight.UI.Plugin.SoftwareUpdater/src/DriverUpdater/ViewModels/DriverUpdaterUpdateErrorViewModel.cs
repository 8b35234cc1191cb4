/*
 * Backs the page shown after a driver update run reports failures. It offers three ways on: retry
 * only the failed drivers, go back to the driver list, or leave for the performance tiles. The
 * proxy view model fills DriverUpdateResult, RequestedDriverUpdates and
 * OutdatedDriverCountBeforeUpdate before activating the page. OnShowView then recounts failures
 * and refreshes the bound text and layout flag. Retry and Later both push the collected results
 * into the scan result page first, so that page shows what already succeeded.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Services.DriverUpdater.DataContracts;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Core.Telemetry;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Common.Commands;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.Helper;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.ViewModels
{
    [ExportEx]
    public class DriverUpdaterUpdateErrorViewModel : DriverUpdaterViewModelBase
    {
        private readonly IDriverUpdaterProxyViewModel _driverUpdaterProxyViewModel;
        private readonly INavigationService _navigationService;
        /// <summary>
        /// Total failures summed over all result batches, recomputed on every showing; it selects
        /// the plural form of the error text.
        /// </summary>
        private int _failedUpdatesCount;
        /// <summary>
        /// Never reset here, so it keeps counting across every showing of this instance.
        /// </summary>
        private int _retryCount;
        public List<DriverUpdateResult> DriverUpdateResult { get; set; } = new List<DriverUpdateResult>();
        public List<DriverListElement> RequestedDriverUpdates { get; set; } = new List<DriverListElement>();

        public DriverUpdaterUpdateErrorViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslationManager translationManager,
            IPerformanceViewModel performanceViewModel,
            IDriverUpdaterProxyViewModel driverUpdaterProxyViewModel,
            INavigationService navigationService,
            IViewResolver viewResolver,
            IProduct product) : base(telemetryService, translationManager, performanceViewModel, viewResolver, product)
        {
            _driverUpdaterProxyViewModel = driverUpdaterProxyViewModel;
            _navigationService = navigationService;

            // Registered as language-dependent because its value comes from a translation lookup.
            LanguageDependentProperties.Add(nameof(FailedUpdatesErrorText));
        }

        public int OutdatedDriverCountBeforeUpdate { get; set; }

        public override void OnShowView(object previousViewModel)
        {
            // Incremented before UpdateFailedTooOften is re-raised: the first showing gives 1
            // (false), the second 2 (true), the third 3 (false).
            _retryCount++;
            _failedUpdatesCount = DriverUpdateResult.Sum(updateResult => updateResult.FailedCount);
            RaisePropertyChanged(nameof(FailedUpdatesErrorText));
            RaisePropertyChanged(nameof(UpdateFailedTooOften));

            base.OnShowView(previousViewModel);
        }

        public bool UpdateFailedTooOften => _retryCount % 2 == 0; // Different design after every second retry

        /// <summary>
        /// Stays at the zero form until the page has been shown once, because the count is only set
        /// in OnShowView.
        /// </summary>
        public string FailedUpdatesErrorText => Translation.TranslatePlural("DriverUpdaterXFailed", _failedUpdatesCount);

        public ICommand TryAgainCommand => GetCommand(nameof(TryAgainCommand), () =>
        {
            // Becomes the outdated count for the next run. For example, 5 outdated before the
            // update with 3 successes passes 2 along.
            var driversUpToDate = OutdatedDriverCountBeforeUpdate - DriverUpdateResult.Sum(updateResult => updateResult.SuccessfulCount);

            // Hardware IDs of unsuccessful entries. The query is lazy, so it is re-run for each
            // Contains check below.
            IEnumerable<string> failedGuids = DriverUpdateResult.SelectMany(
                updateResult => updateResult.UpdateInfos.Where(updateInfo => !updateInfo.Successful)
                    .Select(updateInfo => updateInfo.DriverHardwareId));

            // Only requested drivers whose UID matches a failed hardware ID are retried. With an
            // empty result list, as after a faulted or cancelled run, nothing matches.
            var failedUpdateDriverList = RequestedDriverUpdates.Where(driver => failedGuids.Contains(driver.UID)).ToList();
            // Marks drivers that already succeeded on the scan result page before the retry
            // starts.
            _driverUpdaterProxyViewModel.UpdateResultView(DriverUpdateResult);
            _driverUpdaterProxyViewModel.ShowUpdateProgressView(failedUpdateDriverList, driversUpToDate);
        });

        /// <summary>
        /// Leaves the driver updater without updating the scan result page.
        /// </summary>
        public ICommand OkCommand => GetCommand(nameof(OkCommand), () => { _navigationService.NavigateTo<PerformanceTilesViewModel>(); });

        public ICommand LaterCommand => GetCommand(nameof(LaterCommand),
            () =>
            {
                // Applies the results first, so the list shown next reflects drivers already
                // updated.
                _driverUpdaterProxyViewModel.UpdateResultView(DriverUpdateResult);
                // False limits the list to drivers that are still outdated.
                _driverUpdaterProxyViewModel.ShowResultView(false);
            });
    }
}
