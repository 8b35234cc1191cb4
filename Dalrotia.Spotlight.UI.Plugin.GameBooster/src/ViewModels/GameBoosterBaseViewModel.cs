/*
 * Base view model for the game booster pages. It builds the breadcrumb trail and the back command.
 * InitBreadCrumbNavigation must be called before the view reads BreadCrumbItems or
 * BreadCrumbProxyViewModel, because both stay null until then. The back command navigates to the
 * performance tiles page.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.GameBooster.ViewModels
{
    /// <summary>
    /// The MEF Export attribute makes this view model available for composition under its own type.
    /// </summary>
    [Export]
    public class GameBoosterBaseViewModel :PerformanceViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly GameBoosterViewModel _gameBoosterViewModel;

        public List<BreadCrumbItem> BreadCrumbItems { get; private set; }
        public object BreadCrumbProxyViewModel { get; private set; }

        public GameBoosterBaseViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslator translator,
            IViewResolver viewResolver,
            IProduct product,
            INavigationService navigationService,
            GameBoosterViewModel gameBoosterViewModel) : base(telemetryService, translator, viewResolver, product)
        {
            _navigationService = navigationService;
            _gameBoosterViewModel = gameBoosterViewModel;
        }

        public void InitBreadCrumbNavigation()
        {
            // The breadcrumb navigates through the game booster view model's parent. If no
            // GameBoosterViewModel was injected, the proxy is null.
            BreadCrumbProxyViewModel = _gameBoosterViewModel?.ParentViewModel;
            BreadCrumbItems = new List<BreadCrumbItem>
            {
                new BreadCrumbItem
                {
                    // The Performance crumb can be clicked on every menu style except HxGlobalMac.
                    // The game booster crumb after it is never clickable, since it is the current
                    // page.
                    CanNavigateTo = Product.MainMenuStyle != Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu.MainMenuStyle.HxGlobalMac,
                    LocId = "MainMenuPerformance",
                    ViewKey = "PerformanceTiles"
                },
                new BreadCrumbItem{CanNavigateTo = false, LocId = "PerformanceGameboosterTitle"}
            };
        }


        /// <summary>
        /// GetCommand is keyed by the property name, so the command can be created once and reused
        /// rather than built on every read.
        /// </summary>
        public ICommand BackCommand => GetCommand(nameof(BackCommand), () =>
            _navigationService.NavigateTo<PerformanceTilesViewModel>());
    }
}
