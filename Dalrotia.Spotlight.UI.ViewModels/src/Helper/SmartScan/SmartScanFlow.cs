/*
 * Starts a smart scan by navigating to one of two progress pages chosen by the experiment flag,
 * keeping no state beyond the two injected services.
 */
using Dalrotia.Spotlight.Common.Utils.Experiments;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.LansazoSmartScan;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan;

using DryIoc;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper.SmartScan
{
    /// <summary>
    /// Registered with the DryIoc container under ISmartScanFlow, so callers resolve the interface
    /// rather than this class.
    /// </summary>
    [ExportEx(typeof(ISmartScanFlow))]
    internal class SmartScanFlow : ISmartScanFlow
    {
        private readonly INavigationService _navigationService;
        private readonly ILansazoSmartScanExperiment _lansazoSmartScanExperiment;

        public SmartScanFlow(INavigationService navigationService, ILansazoSmartScanExperiment lansazoSmartScanExperiment)
        {
            _navigationService = navigationService;
            _lansazoSmartScanExperiment = lansazoSmartScanExperiment;
        }

        /// <summary>
        /// Which progress page opens depends only on whether the experiment is active when Start is
        /// called.
        /// </summary>
        public void Start()
        {
            // The flag is read on every call rather than stored at construction, so each Start
            // sees its current value.
            if (_lansazoSmartScanExperiment.IsActive)
            {
                _navigationService.NavigateTo<LansazoSmartScanProgressViewModel>();
            }
            else
            {
                _navigationService.NavigateTo<SmartScanProgressViewModel>();
            }
        }
    }
}
