/*
 * Composes the VPN dashboard page from its state, license, traffic, regions, status bar and
 * quick-action view models, and carries out the actions the state panel requests. Actions arrive
 * from the state view model's ExecuteFeed and are recorded in telemetry before they are
 * dispatched. Connecting and upgrading go through the connect guard, while turning off calls the
 * VPN model directly.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.UI.Common.MainMenu;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Models;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.ViewModels.Common;
using Dalrotia.Spotlight.UI.Plugin.Vpn.Models;
using Dalrotia.Spotlight.UI.Plugin.Vpn.TradeCompliance;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels.Dashboard
{
    [ExportEx]
    [Navigation(Category.SmartScan)]
    internal sealed class VpnDashboardViewModel : ViewModel
    {
        private readonly IMainMenuModel _mainMenuModel;
        private readonly IVpnModel _vpnModel;
        private readonly IDashboardTelemetry _telemetry;
        private readonly IVpnConnectGuard _vpnConnectGuard;

        public VpnDashboardViewModel(IQuickActionViewModelFactory quickActionViewModelFactory,
            IFactory<IStatusBarViewModel> statusBarFactory, IMainMenuModel mainMenuModel, IStateViewModel stateViewModel,
            IVpnLicenseViewModel licenseModel, ITrafficViewModel trafficModel, IRegionsViewModel regionsModel, IVpnModel vpnModel,
            IDashboardTelemetry telemetry, IVpnConnectGuard vpnConnectGuard)
        {
            _mainMenuModel = mainMenuModel;
            State = stateViewModel;
            License = licenseModel;
            Traffic = trafficModel;
            Regions = regionsModel;
            _vpnModel = vpnModel;
            _telemetry = telemetry;
            _vpnConnectGuard = vpnConnectGuard;
            StatusBar = statusBarFactory.Create();
            QuickActions = quickActionViewModelFactory.Create(new[] { "SmartScan", "IdentityAssistant", "PasswordManager" });

            // Registered for disposal with this view model, which ends the subscription to the
            // state panel's actions.
            RegisterDisposable(State.ExecuteFeed.Subscribe(Execute));

            // Force refresh model
            vpnModel.Refresh();
        }

        public IStatusBarViewModel StatusBar { get; }

        public IEnumerable<IQuickActionViewModel> QuickActions { get; }

        public IStateViewModel State { get; }

        public IVpnLicenseViewModel License { get; }

        public ITrafficViewModel Traffic { get; }

        public IRegionsViewModel Regions { get; }

        public override void OnShowView(object previousViewModel)
        {
            base.OnShowView(previousViewModel);
            // Each time the view is shown, the main menu is set back to the searchable state.
            _mainMenuModel.SetMenuState(MenuState.Searchable);
        }

        /// <summary>
        /// Catches and logs every exception from an action, so a failing connect, upsell or
        /// disconnect does not propagate back through ExecuteFeed's OnNext into the command that
        /// raised it.
        /// </summary>
        private void Execute(ActionDescriptor action)
        {
            try
            {
                ExecuteInternal(action);
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "Failed to execute VPN action {Action}", action);
            }
        }

        private void ExecuteInternal(ActionDescriptor action)
        {
            // Sent before the switch, so a click is recorded even when the action then fails or
            // matches no case.
            _telemetry.ButtonClick(action.ToString()).Send();

            switch (action)
            {
                case ActionDescriptor.Upgrade:
                    // Executes the license command directly, bypassing its CanExecute;
                    // VpnLicenseViewModel repeats the IsPro check itself.
                    _vpnConnectGuard.Guard(() => License.ShowUpsellCommand.Execute(null));
                    break;

                case ActionDescriptor.TurnOnVpn:
                // Retry is handled exactly like turning on: both connect to the currently selected
                // region.
                case ActionDescriptor.Retry:
                    _vpnConnectGuard.Guard(() => Regions.ConnectToSelected());
                    break;

                case ActionDescriptor.TurnOffVpn:
                    _vpnModel.Disconnect();
                    break;
            }
        }
    }
}
