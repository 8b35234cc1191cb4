/*
 * Drives the SmartScan page that lists scan findings by category and leads on to details, fixing
 * or back. Another view model sets IsOnDonePage before it navigates here, and that flag then
 * chooses the back target, how Fix behaves and which findings the All predicate accepts.
 * DetailsCommand opens the details view for one finding's issue type. FixCommand is enabled only
 * while the shared scan result has findings selected for fixing, and CheckCommand exists to make
 * the view ask that again.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.UI.Common.Commands;
using Dalrotia.Spotlight.UI.Common.Extensions;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.MainMenu;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.SmartScanResultItems;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan.Details;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.SmartScanFindings;
using Dalrotia.Spotlight.Core.Ui.Navigation;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan
{
    /// <summary>
    /// Exported to the container and registered for navigation under SmartScanViewModel.
    /// </summary>
    [ExportEx]
    [NavigationAttribute(typeof(SmartScanViewModel))]
    public sealed class SmartScanResultCategoriesViewModel : ViewModel
    {
        private readonly IFixingPrerequisite _fixingPrerequisite;
        private readonly ISmartScanResultDetails _details;
        private readonly ISmartScanResult _smartScanResult;
        private readonly IViewResolver _viewResolver;
        private readonly IMainMenuModel _mainMenuModel;
        private readonly INavigationService _navigationService;
        private readonly IProduct _product;
        public ObservableCollection<ScanFindingViewModel> FindingsWithDetails { get; } = new ObservableCollection<ScanFindingViewModel>();

        public SmartScanResultCategoriesViewModel(
            IFixingPrerequisite fixingPrerequisite,
            ISmartScanResultDetails details,
            ISmartScanResult smartScanResult,
            IViewResolver viewResolver,
            IMainMenuModel mainMenuModel,
            INavigationService navigationService,
            IProduct product,
            ITelemetryServiceClient telemetry,
            ITranslator translator)
          : base(telemetry, translator, null)
        {
            _fixingPrerequisite = fixingPrerequisite;
            _details = details;
            _smartScanResult = smartScanResult;
            _viewResolver = viewResolver;
            _mainMenuModel = mainMenuModel;
            _navigationService = navigationService;
            _product = product;
        }
        public List<BreadCrumbItem> BreadCrumbs { get; set; }
        /// <summary>
        /// Static, and resolves the SmartScan parent view model on every read.
        /// </summary>
        public static ProxyViewModel ProxyViewModel => GetViewModel<SmartScanViewModel>();
        /// <summary>
        /// The overview's ShowDetailsBtnCmd sets this to false just before it navigates here.
        /// </summary>
        public bool IsOnDonePage { get; set; }
        public ICommand BackCommand
        {
            get
            {
                return this.GetCommand("BackCommand", delegate ()
                {
                    // The telemetry event name follows the same flag as the navigation below, so
                    // the event it records matches the page it goes to.
                    TelemetryService.ButtonClick(this.IsOnDonePage ? "smart_scan_go_back_to_SmartScanDone" : "smart_scan_go_back_to_SmartScanResultOverview");
                    if (this.IsOnDonePage)
                    {
                        _navigationService.NavigateTo<SmartScanDoneViewModel>();
                        return;
                    }
                    _navigationService.NavigateTo<SmartScanResultOverviewViewModel>();
                    return;
                });
            }
        }
        public ICommand DetailsCommand
        {
            get
            {
                return this.GetCommand<ScanFindingViewModel>("DetailsCommand", delegate(ScanFindingViewModel scanFindingVm)
                {
                    // A null parameter does nothing: it sends no telemetry and opens no details.
                    if (scanFindingVm == null)
                    {
                        return;
                    }
                    this.TelemetryService.ButtonClick(string.Format("smart_scan_details_{0}", scanFindingVm.IssueType));
                    // DetailsSource.Categories tells the details view which page opened it. The
                    // overview uses DetailsSource.Overview.
                    this._details.Show(scanFindingVm.IssueType, DetailsSource.Categories);
                });
            }
        }
        public ICommand FixCommand
        {
            get
            {
                return this.GetCommand("FixCommand", delegate ()
                {
                    // On the done page, the work goes to the done page's FixRemainingCommand with
                    // a new object as its parameter, and no categories telemetry is sent.
                    if (this.IsOnDonePage)
                    {
                        GetViewModel<SmartScanDoneViewModel>().FixRemainingCommand.Execute(new object());
                        return;
                    }
                    this.TelemetryService.ButtonClick("smart_scan_result_categories_fix");
                    // Check gets ShowFixingProgress as a callback. If it returns true, this code
                    // navigates at once. If it returns false, navigation happens only if Check
                    // calls that callback.
                    if (_fixingPrerequisite.Check(ShowFixingProgress))
                    {
                        ShowFixingProgress();
                    }
                }, () => _smartScanResult.FindingsSelectedForFixing.Any());
            }
        }
        /// <summary>
        /// Execution only calls UpdateCommand on FixCommand, so the Fix button's enabled state is
        /// checked again after the selection changes.
        /// </summary>
        public ICommand CheckCommand
        {
            get
            {
                return this.GetCommand("CheckCommand", delegate ()
                {
                    this.FixCommand.UpdateCommand();
                });
            }
        }
        protected override void OnLanguageChanged()
        {
            // Runs OnShowView again with the parent's active page before the base handler, so the
            // view rebuilds its text.
            OnShowView(ProxyViewModel.ActivePage);
            base.OnLanguageChanged();
        }
        private bool All(ScanFindingViewModel f)
        {
            // True only when Value is nonzero and visibility is the opposite of IsOnDonePage. For
            // example, Value 3, IsVisibleInScanResults false and IsOnDonePage true gives true. The
            // same finding on the result page gives false.
            return f.Value > 0UL && f.IsVisibleInScanResults == !IsOnDonePage;
        }
        private void ShowFixingProgress()
        {
            _navigationService.NavigateTo<SmartScanFixingViewModel>();
        }
    }
}
