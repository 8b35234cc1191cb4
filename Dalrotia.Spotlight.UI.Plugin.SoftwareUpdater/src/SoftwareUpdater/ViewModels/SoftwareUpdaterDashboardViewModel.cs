/*
 * View model for the software updater dashboard. It exposes a status bar, the dashboard model's
 * scan command and three quick actions for binding. It resets the main menu to its default state
 * whenever the view is shown.
 */
using Dalrotia.Spotlight.UI.Common.MainMenu;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Core.Foundation;
using DryIocAttributes;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.Common;
using Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Models.Dashboard;
using System.Collections.Generic;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels
{
    [ExportEx]
    [Navigation(Category.SmartScan)]
    internal class SoftwareUpdaterDashboardViewModel : ViewModel
    {
        private readonly IMainMenuModel _mainMenuModel;

        public SoftwareUpdaterDashboardViewModel(
            IQuickActionViewModelFactory quickActionViewModelFactory,
            IMainMenuModel mainMenuModel,
            ISoftwareUpdaterDashboardModel dashboardModel,
            IFactory<IStatusBarViewModel> statusBarFactory)
        {
            _mainMenuModel = mainMenuModel;

            StatusBar = statusBarFactory.Create();
            // The command is taken from the dashboard model as is, so a scan started from this
            // view runs through that model.
            RunScanCommand = dashboardModel.RunScanCommand;
            // Quick actions are built from these three names, in this order.
            QuickActions = quickActionViewModelFactory.Create("SmartScan", "Vpn", "DriverUpdater");
        }

        public IStatusBarViewModel StatusBar { get; }
        public ICommand RunScanCommand { get; }
        public IEnumerable<IQuickActionViewModel> QuickActions { get; }

        public override void OnShowView(object previousViewModel)
        {
            base.OnShowView(previousViewModel);

            // Runs after the base handling each time the view is shown, so the menu returns to
            // Default whenever the dashboard appears again.
            _mainMenuModel.SetMenuState(MenuState.Default);
        }
    }
}
