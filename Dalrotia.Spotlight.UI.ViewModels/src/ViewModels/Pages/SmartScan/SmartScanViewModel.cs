/*
 * Hosts the smart scan pages as a proxy view model and keeps the main menu state and the slide
 * direction in step with navigation among them. The dashboard page is the default active page. It
 * is set when no page is active, and again when navigation heads to the dashboard, so the next
 * visit starts there. Showing the proxy with any other page active focuses the menu, and leaving
 * for anything but the result categories page makes the menu passive.
 */
#region Using Directives

using System.ComponentModel.Composition;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Core.Ui.Animations;
using Dalrotia.Spotlight.UI.Common.MainMenu;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.Url;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Resources;
using DryIoc;

#endregion

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan
{
    [Export]
    [Navigation(Category.SmartScan)]
    public class SmartScanViewModel : ProxyViewModel
    {
        #region Private Fields

        private readonly IViewResolver _viewResolver;
        private readonly IMainNavigation _mainNavigation;
        private readonly IMainMenuModel _mainMenuModel;

        #endregion

        #region Constructors

        public SmartScanViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslationManager translationManager,
            IViewResolver viewResolver,
            IMainNavigation mainNavigation,
            IMainMenuModel mainMenuModel
        )
            : base(telemetryService, translationManager, viewResolver)
        {
            _viewResolver = viewResolver;
            _mainNavigation = mainNavigation;
            _mainMenuModel = mainMenuModel;
        }

        #endregion

        #region Overrides of ProxyViewModel

        public override void OnShowView(object previousViewModel)
        {
            // Detects the dashboard by comparing type names with the dashboard view key plus the
            // "ViewModel" suffix.
            if (ActivePage != null && ActivePage.GetType().Name != _mainNavigation.DashboardViewKey + "ViewModel")
            {
                _mainMenuModel.SetMenuState(MenuState.Focused);
            }
            
            base.OnShowView(previousViewModel);
        }

        public override void OnStartHidingView(object newViewModel)
        {
            // GetType is called on newViewModel, so a non-null target is required here.
            if ((newViewModel.GetType().Name == _mainNavigation.DashboardViewKey + "ViewModel") == true)
            {
                // Resetting the active page here makes the next show of this proxy start from the
                // dashboard.
                SetActivePage(_mainNavigation.DashboardViewKey);
            }

            // Only a move to the result categories page leaves the menu state unchanged.
            if (newViewModel.GetType() != typeof(SmartScanResultCategoriesViewModel))
            {
                _mainMenuModel.SetMenuState(MenuState.Passive);
            }
            
            base.OnStartHidingView(newViewModel);
        }

        protected override void GetAnimationProperties(object newView, out Direction direction, out AnimationType animation)
        {
            // Slides backward when leaving the sub categories page, when going from categories to
            // the overview, and when going from progress to the dashboard. Every other change
            // slides forward, and the animation is a slide in every case.
            direction = ActivePage is SmartScanResultSubCategoriesViewModel ||
                       ((ActivePage is SmartScanResultCategoriesViewModel) && (newView?.GetType().Name == _viewResolver.GetViewKey<SmartScanResultOverviewViewModel>())) ||
                       ((ActivePage is SmartScanProgressViewModel) && (newView?.GetType().Name == _mainNavigation.DashboardViewKey))
                       ? Direction.Backward
                       : Direction.Forward;
            animation = AnimationType.Slide;
        }

        #endregion

        #region Initialization

        protected override void InitializeView()
        {
            // Defaults to the dashboard only when no page is active yet, so a page that is already
            // chosen survives re-initialization.
            if (ActivePage == null)
            {
                SetActivePage(_mainNavigation.DashboardViewKey);
            }
        }

        #endregion
    }
}
