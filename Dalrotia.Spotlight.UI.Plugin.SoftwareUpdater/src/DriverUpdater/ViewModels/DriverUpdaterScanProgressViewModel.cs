/*
 * Ties the timed progress view to a real driver scan: when the base marks the run started, the
 * workflow scan begins and its result picks the next view through the proxy view model. An empty
 * result returns to the intro page, a result with any outdated driver opens the result view, and
 * otherwise the update-done view is shown with an empty list; each of these paths then finishes
 * the progress. Canceling stops the workflow scan before the base marks the view canceled.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Services.DriverUpdater.DataContracts;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.Utils.Progress;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.Services;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance;
using Dalrotia.Spotlight.UI.Resources;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.ViewModels
{
    [ExportEx]
    public class DriverUpdaterScanProgressViewModel : DriverUpdaterProgressViewModel
    {
        private readonly IDriverUpdaterWorkflow _driverUpdaterWorkflow;
        private readonly IDriverUpdaterProxyViewModel _driverUpdaterProxyViewModel;

        public DriverUpdaterScanProgressViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslationManager translationManager,
            IPerformanceViewModel performanceViewModel,
            IDriverUpdaterProxyViewModel driverUpdaterProxyViewModel,
            IDriverUpdaterWorkflow driverUpdaterWorflow,
            IMultiStepFakeProgress fakeProgress,
            IViewResolver viewResolver,
            IProduct product)
            : base(telemetryService, translationManager, performanceViewModel, fakeProgress, viewResolver, product)
        {
            _driverUpdaterWorkflow = driverUpdaterWorflow;
            _driverUpdaterProxyViewModel = driverUpdaterProxyViewModel;
        }

        protected override void OnScanStart()
        {
            base.OnScanStart();

            // base.OnScanStart runs first, so _isScanning is already set when the scan begins.
            _driverUpdaterWorkflow.StartScanAsync().ContinueWith(OnScanFinished);
        }

        protected override void OnScanCanceled()
        {
            _driverUpdaterWorkflow.CancelScan();
            base.OnScanCanceled();
        }

        private void OnScanFinished(Task<List<Product>> taskResult)
        {
            // If the scan task faulted or was canceled, reading Result throws and none of the
            // steps below run.
            List<Product> scanResult = taskResult.Result;

            if (!scanResult.Any())
            {
                _driverUpdaterProxyViewModel.ShowIntroView();
                SetRealProgressFinished();
                return;
            }

            // The result view is filled with every scanned driver before either view is shown.
            _driverUpdaterProxyViewModel.InitializeResultView(scanResult);
            if (scanResult.Any(driver => driver.IsOutDated))
            {
                _driverUpdaterProxyViewModel.ShowResultView(false);
            }
            else
            {
                _driverUpdaterProxyViewModel.ShowUpdateDoneView(new List<DriverUpdateResult>(), 0);
            }

            SetRealProgressFinished();
        }
    }
}
