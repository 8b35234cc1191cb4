/*
 * Drives page switching for the software updater tool inside the security area. Each Show method
 * fetches one of the five page view models from the base class, fills in the state that page needs
 * and makes it the active page. The same five page types are kept in _swuViews, which decides the
 * slide direction when pages change. When the tool opens with no page yet, InitializeView starts
 * on the intro page. The scan progress page is handled separately when the tool is being hidden.
 */
using System;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Core.Ui.Animations;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels.AppList;
using Dalrotia.Spotlight.UI.Common.MainMenu;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.Shared;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels
{
    [ExportEx]
    [ExportEx(typeof(ISoftwareUpdaterProxyViewModel))]
    [Navigation(typeof(SecurityViewModel))]
    public class SoftwareUpdaterProxyViewModel : IntegratedToolProxyViewModel<ISecurityViewModel>, ISoftwareUpdaterProxyViewModel
    {
        /// <summary>
        /// The five page types owned by this tool; GetAnimationProperties slides left when moving
        /// to any of them and right for every other view.
        /// </summary>
        private readonly Type[] _swuViews;

        private readonly ISoftwareUpdaterUiSettings _softwareUpdaterSettings;

        public SoftwareUpdaterProxyViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslator translator,
            IViewResolver viewResolver,
            ISoftwareUpdaterUiSettings softwareUpdaterUiSettings,
            IMainMenuModel mainMenuModel,
            IProduct product,
            ISecurityViewModel securityViewModel
        )
            : base(telemetryService, translator, viewResolver, mainMenuModel, product, securityViewModel)
        {
            _softwareUpdaterSettings = softwareUpdaterUiSettings;

            _swuViews = new[]
            {
                typeof(SoftwareUpdaterIntroViewModel),
                typeof(SoftwareUpdaterScanProgressViewModel),
                typeof(SoftwareUpdaterScanResultViewModel),
                typeof(SoftwareUpdaterScanErrorViewModel),
                typeof(SoftwareUpdaterScanNoInternetViewModel),
            };
        }

        public override Type DefaultViewModel => typeof(SoftwareUpdaterIntroViewModel);

        public void ShowIntroView(AutoUpdateState autoUpdateState)
        {
            var viewModel = GetViewModel<SoftwareUpdaterIntroViewModel>();

            // The intro text is shown only while the setting says it has not been shown yet; this
            // method reads the flag but never sets it.
            viewModel.ShowIntro = !_softwareUpdaterSettings.WasIntroShown;
            // A null state counts as auto-update off, which is what InitializeView gets by passing
            // null.
            viewModel.IsAutoUpdateEnabled = autoUpdateState?.IsEnabled ?? false;

            SetActivePage(viewModel);
        }

        public void ShowScanProgressView()
        {
            var viewModel = GetViewModel<SoftwareUpdaterScanProgressViewModel>();

            SetActivePage(viewModel);
        }

        public void ShowScanResultView(AppViewModelCollection apps, AutoUpdateState autoUpdateState)
        {
            var viewModel = GetViewModel<SoftwareUpdaterScanResultViewModel>();

            viewModel.IsAutoUpdateEnabled = autoUpdateState?.IsEnabled ?? false;
            // A null list leaves whatever Apps the page already holds, so a call without apps
            // shows the list from an earlier call, if there was one.
            if (apps != null)
            {
                viewModel.Apps = apps;
            }

            SetActivePage(viewModel);
        }

        public void ShowScanGeneralErrorView()
        {
            var viewModel = GetViewModel<SoftwareUpdaterScanErrorViewModel>();

            SetActivePage(viewModel);
        }

        public void ShowScanNoInternetConnectionErrorView()
        {
            var viewModel = GetViewModel<SoftwareUpdaterScanNoInternetViewModel>();

            SetActivePage(viewModel);
        }

        protected override void GetAnimationProperties(object newView, out Direction direction, out AnimationType animation)
        {
            // Matched by exact runtime type, so a subclass of a listed page would get the
            // right-hand slide.
            if (_swuViews.Contains(newView.GetType()))
            {
                direction = Direction.Left;
                animation = AnimationType.Transition;
            }
            else
            {
                direction = Direction.Right;
                animation = AnimationType.Transition;
            }
        }

        protected override void InitializeView()
        {
            // Only a tool with no active page view gets the intro; a page that is already active
            // is left in place.
            if (ActivePageView == null)
            {
                ShowIntroView(null);
            }
        }

        protected override void OnHidingLeaveTool()
        {
            // While the scan progress page is active, the base leave-tool handling is skipped, so
            // hiding the tool during a scan does not run it.
            if (ActivePage is SoftwareUpdaterScanProgressViewModel)
            {
                return;
            }

            base.OnHidingLeaveTool();
        }
    }
}
