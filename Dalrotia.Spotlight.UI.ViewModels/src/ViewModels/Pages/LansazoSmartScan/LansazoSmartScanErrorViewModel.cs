/*
 * Backs the Lansazo smart scan error page, whose close command records a button-click telemetry
 * event and then returns to the dashboard.
 */
using System.Windows.Input;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Prism.Commands;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan;
using DryIocAttributes;
using Dalrotia.Spotlight.UI.Common.Extensions;
using Dalrotia.Spotlight.Core.Ui.Navigation;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.LansazoSmartScan
{
    [ExportEx]
    [Navigation(typeof(SmartScanViewModel))]
    public class LansazoSmartScanErrorViewModel : ViewModel
    {
        private readonly INavigationService _navigationService;

        public LansazoSmartScanErrorViewModel(INavigationService navigationService)
        {
            _navigationService = navigationService;

            // A DelegateCommand built without a can-execute predicate, so closing is always
            // available.
            CloseCmd = new DelegateCommand(Close);
        }

        public ICommand CloseCmd { get; }

        private void Close()
        {
            TelemetryService.ButtonClick("lansazo_smart_scan_error_close");
            _navigationService.NavigateToDashboard();
        }
    }
}
