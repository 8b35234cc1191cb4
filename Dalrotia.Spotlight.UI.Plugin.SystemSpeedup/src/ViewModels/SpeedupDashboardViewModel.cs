/*
 * Backs the speedup dashboard view. The constructor creates a status bar through the injected
 * factory and reuses the scan command held by the dashboard model. It also asks the quick-action
 * factory for view models built from three fixed keys. Each time the view is shown, the base
 * handling runs and then the main menu is switched to its dashboard state.
 */
using System.Collections.Generic;
using System.Windows.Input;
using DryIocAttributes;
using Dalrotia.Spotlight.UI.Common.MainMenu;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.Common;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels
{
    [ExportEx]
    [Navigation(Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu.Category.SmartScan)]
    internal sealed class SpeedupDashboardViewModel : ViewModel
    {
        private readonly IMainMenuModel _mainMenuModel;

        public SpeedupDashboardViewModel(
            IQuickActionViewModelFactory quickActionViewModelFactory,
            IMainMenuModel mainMenuModel,
            ISpeedupDashboardModel dashboardModel,
            Dalrotia.Spotlight.Core.Foundation.IFactory<IStatusBarViewModel> statusBarFactory)
        {
            _mainMenuModel = mainMenuModel;
            StatusBar = statusBarFactory.Create();

            // The same command object as the model's is exposed, so any state it carries is shared
            // with the model rather than copied here.
            RunScanCommand = dashboardModel.RunScanCommand;

            QuickActions = quickActionViewModelFactory.Create(
                new[]
                {
                    "SmartScan",
                    "DuplicateFinder",
                    "AdvancedTools"
                });
        }

        public IStatusBarViewModel StatusBar { get; }

        public ICommand RunScanCommand { get; }

        public override void OnShowView(object previousViewModel)
        {
            base.OnShowView(previousViewModel);

            // This runs after the base call, so the menu state is set last each time the view
            // appears.
            _mainMenuModel.SetMenuState(MenuState.Dashboard);
        }

        public IEnumerable<IQuickActionViewModel> QuickActions { get; }
    }
}
