/*
 * Drives the progress page for an update run. Setting RequestedDriverUpdates scales the length of
 * the simulated progress, and OnScanStart launches the workflow without waiting for it. When the
 * workflow ends, a continuation picks the done or error page through the proxy view model and
 * passes along the outdated count given by the caller. The real progress is marked finished only
 * after the next page has been requested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Services.DriverUpdater.DataContracts;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.Utils.Progress;
using Dalrotia.Spotlight.UI.Common.Commands;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.Helper;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.Services;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.ViewModels
{
    [ExportEx]
    public class DriverUpdaterUpdateProgressViewModel : DriverUpdaterProgressViewModel
    {
        private readonly IDriverUpdaterWorkflow _driverUpdaterWorkflow;
        private readonly IDriverUpdaterProxyViewModel _driverUpdaterProxyViewModel;

        private List<DriverListElement> _driversToUpdate;

        /// <summary>
        /// Length of one simulated progress step per driver.
        /// </summary>
        private readonly TimeSpan _singleProgressStepTime = TimeSpan.FromSeconds(10);

        public DriverUpdaterUpdateProgressViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslationManager translationManager,
            IPerformanceViewModel performanceViewModel,
            IDriverUpdaterProxyViewModel driverUpdaterProxyViewModel,
            IDriverUpdaterWorkflow driverUpdaterWorkflow,
            IMultiStepFakeProgress fakeProgress,
            IViewResolver viewResolver,
            IProduct product) : base(telemetryService, translationManager, performanceViewModel, fakeProgress, viewResolver, product)
        {
            _driverUpdaterWorkflow = driverUpdaterWorkflow;
            _driverUpdaterProxyViewModel = driverUpdaterProxyViewModel;
        }

        public int OutdatedDriverCountBeforeUpdate { get; set; }

        public List<DriverListElement> RequestedDriverUpdates
        {
            get => _driversToUpdate;
            set
            {
                _driversToUpdate = value;
                // The value must not be null, since Count is read here. An empty list still gets
                // one 10-second step, and 3 drivers give 30 seconds.
                var driversToUpdateCountIfZero = Math.Max(1, RequestedDriverUpdates.Count); // Prevent zero counts
                ProgressStepTime = new TimeSpan(_singleProgressStepTime.Ticks * driversToUpdateCountIfZero); // do stepTime times driver count
            }
        }

        protected override void OnScanStart()
        {
            // The base start runs first. The continuation is not guaranteed to run on the UI
            // thread, which is why the proxy's Show methods queue their page switches onto it.
            base.OnScanStart();
            _driverUpdaterWorkflow
                .StartUpdateMultipleAsync(RequestedDriverUpdates)
                .ContinueWith(OnDriverUpdateFinished);
        }

        private void OnDriverUpdateFinished(Task<IEnumerable<DriverUpdateResult>> taskResult)
        {
            // A faulted or cancelled workflow has no results and is routed to the error page.
            var updateCompleted = taskResult.Status == TaskStatus.RanToCompletion;
            // Result is read only after RanToCompletion, because reading it from a faulted task
            // would rethrow the failure.
            var updateResults = updateCompleted ? taskResult.Result.ToList() : new List<DriverUpdateResult>();
            // A single batch with any failure sends all results to the error page; only a run with
            // no failures reaches the done page.
            if (!updateCompleted || updateResults.Any(updateResult => updateResult.FailedCount > 0))
            {
                _driverUpdaterProxyViewModel.ShowUpdateErrorView(updateResults, RequestedDriverUpdates, OutdatedDriverCountBeforeUpdate);
            }
            else
            {
                _driverUpdaterProxyViewModel.ShowUpdateDoneView(updateResults, OutdatedDriverCountBeforeUpdate);
            }

            // Runs after the page switch has been queued, whichever page was chosen.
            SetRealProgressFinished();
        }
    }
}
