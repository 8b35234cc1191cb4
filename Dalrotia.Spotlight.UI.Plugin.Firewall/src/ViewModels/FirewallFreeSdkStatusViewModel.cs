/*
 * Shows the Windows Firewall state and the list of known networks, and offers an upsell that turns
 * on the endpoint protection firewall. Networks from the firewall model's feed are wrapped as
 * NetworkItem, sorted, moved to the UI scheduler and bound to WindowsFirewallItems, while the
 * status feed drives IsWindowsFirewallActive and the two texts that depend on it. While the view
 * is shown, a timer asks the model to refresh networks every 30 seconds; hiding the view stops
 * that timer. The commands call the model to set a network's category, toggle the firewall, or run
 * the purchase flow before turning on the endpoint protection firewall.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Dalrotia.Functional.Extensions.Option;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Arguments;
using Dalrotia.Spotlight.UI.Common.Commands;
using Dalrotia.Spotlight.UI.Common.Enumerations;
using Dalrotia.Spotlight.UI.Common.Extensions;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.UAC;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.Firewall.Services;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.Helper.Purchasing;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;
using DryIocAttributes;
using DynamicData;
using DynamicData.Alias;
using DynamicData.Binding;
using Prism.Commands;
using Prism.Interactivity.InteractionRequest;
using Prism.Mvvm;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels
{
    [Navigation(typeof(FirewallProxyViewModel))]
    [ExportEx]
    internal sealed class FirewallFreeSdkStatusViewModel : ViewModel
    {
        private readonly INavigationService _navigationService;
        private readonly IFirewallUpsellFlow _upsellFlow;
        private readonly IUserAccountControl _userAccountControl;
        private readonly IFirewallProxyViewModel _proxyViewModel;
        private readonly IFirewallModel _firewallModel;
        /// <summary>
        /// Holds the refresh timer subscription made in OnShowView; it is null until the view is
        /// first shown.
        /// </summary>
        private IDisposable _refreshCurrentNetworks;
        private bool _isWindowsFirewallActive;

        public FirewallFreeSdkStatusViewModel(
            ITelemetryServiceClient telemetry, 
            ITranslator translator,
            INavigationService navigationService,
            IFirewallUpsellFlow upsellFlow,
            IUserAccountControl userAccountControl,
            IFirewallProxyViewModel proxyViewModel,
            IFirewallModel firewallModel,
            [ImportEx("UiScheduler")] IScheduler uiScheduler) 
            : base(telemetry, translator)
        {
            // Created before the pipeline below, because Bind writes into this collection.
            WindowsFirewallItems = new ObservableCollectionExtended<NetworkItem>();
            // Runs before _navigationService is assigned, which works because the breadcrumb
            // lambda reads the field only when the command is invoked.
            InitBreadCrumbNavigation();

            _navigationService = navigationService;
            _upsellFlow = upsellFlow;
            _userAccountControl = userAccountControl;
            _proxyViewModel = proxyViewModel;
            _firewallModel = firewallModel;
            StatusButtonCommand = new AsyncCommand(TurnOnEndpointProtectionFirewall);
            BackCommand = new DelegateCommand(() => navigationService.NavigateTo<SecurityTilesViewModel>());
            SetNetworkProfileCommand = new DelegateCommand<NetworkItem>(SetNetworkProfile);
            ToggleWindowsFirewallCommand = new DelegateCommand(ToggleWindowsFirewall);

            // Connected networks sort first, then by name A to Z. When a batch holds more than 100
            // changes, DynamicData resets the sorted list instead of applying each change.
            // DisposeMany disposes each NetworkItem as it leaves the list. A missing status value
            // is taken as false, so the firewall shows as off.
            RegisterDisposable(
                firewallModel.NetworksFeed.Transform(network => new NetworkItem(Translation, network))
                    .Sort(
                        SortExpressionComparer<NetworkItem>.Descending(x => x.IsConnected).ThenByAscending(x => x.Name),
                        resetThreshold:100)
                    .ObserveOn(uiScheduler)
                    .Bind(WindowsFirewallItems)
                    .DisposeMany()
                    .Subscribe(),
                firewallModel.StatusFeed.DistinctUntilChanged()
                    .ObserveOn(uiScheduler)
                    .Subscribe(isActive => IsWindowsFirewallActive = isActive.GetValueOrDefault()));
        }

        #region Bindable properties

        public List<BreadCrumbItem> BreadCrumbItems { get; private set; }

        public StatusBarStyle StatusBarStyle => StatusBarStyle.SuccessStyle;

        public ICommand StatusButtonCommand { get; }
        public ICommand BackCommand { get; }
        public ICommand ToggleWindowsFirewallCommand { get; }
        public ICommand SetNetworkProfileCommand { get; }

        public IObservableCollection<NetworkItem> WindowsFirewallItems { get; }
        public bool IsWindowsFirewallActive
        {
            get => _isWindowsFirewallActive;
            // SetProperty returns false when the value is unchanged, so the dependent texts are
            // re-raised only on a real change.
            private set
            {
                if (!SetProperty(ref _isWindowsFirewallActive, value))
                {
                    return;
                }
                RaiseTranslatablePropertiesChanged();
            }
        }
        /// <summary>
        /// Depends on IsWindowsFirewallActive and is re-raised through
        /// RaiseTranslatablePropertiesChanged, not through its own setter.
        /// </summary>
        public string WindowsFirewallStatusText =>
            IsWindowsFirewallActive
                ? Translation.Translate("FirewallSdkFreeWindowsFirewallIsOn")
                : Translation.Translate("FirewallSdkFreeWindowsFirewallIsOff");
        public string WindowsFirewallCommandText =>
            IsWindowsFirewallActive
                ? Translation.Translate("FirewallBannerOnButton")
                : Translation.Translate("FirewallBannerOffButton");

        #endregion

        #region View lifecycle

        public override void OnShowView(object previousViewModel)
        {
            // The timer fires once at once (TimeSpan.Zero) and then every 30 seconds, so the list
            // is refreshed on show and kept current while visible.
            _refreshCurrentNetworks = Observable
                .Timer(TimeSpan.Zero, TimeSpan.FromSeconds(30))
                .Subscribe(_ => _firewallModel.RefreshNetworks());
            _firewallModel.RefreshStatus();
            base.OnShowView(previousViewModel);
        }

        public override void OnStartHidingView(object newViewModel)
        {
            // Null-conditional because hiding may come before any show.
            _refreshCurrentNetworks?.Dispose();
            base.OnStartHidingView(newViewModel);
        }

        #endregion

        #region Localization

        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            RaiseTranslatablePropertiesChanged();
            // Each NetworkItem was built with Translation and re-raises its own localized texts,
            // which the page-level raise above does not reach.
            WindowsFirewallItems.ForEach(item => item.RaiseTranslatablePropertiesChanged());
        }

        private void InitBreadCrumbNavigation()
        {
            // The first crumb goes back to the security tiles; the second names this page and
            // cannot be clicked.
            BreadCrumbItems = new List<BreadCrumbItem>
            {
                new BreadCrumbItem(null)
                {
                    CanNavigateTo = true,
                    LocId = "MainMenuSecurity",
                    NavigationCommand = new DelegateCommand(() => 
                        _navigationService.NavigateTo<SecurityTilesViewModel>()),
                },
                new BreadCrumbItem(null)
                {
                    CanNavigateTo = false,
                    LocId = "AvFirewallTitle"
                }
            };
        }

        private void RaiseTranslatablePropertiesChanged()
        {
            RaisePropertyChanged(nameof(WindowsFirewallStatusText));
            RaisePropertyChanged(nameof(WindowsFirewallCommandText));
        }

        #endregion

        private async Task TurnOnEndpointProtectionFirewall()
        {
            // The click is recorded before the upsell, so it is counted whatever the purchase
            // result.
            TelemetryService.ButtonClick("firewall_sdk_free_turn_on_dalrotia_vpn");
            var result = await ShowUpsellFlowAsync();
            // The firewall is turned on only when the purchase flow reports Success; a cancel or
            // failure leaves things unchanged.
            if (result != PurchaseFlowResult.Success)
            {
                return;
            }

            try
            {
                await _firewallModel.TurnOnEndpointProtectionFirewallAsync();
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so the async command's task completes
                // normally.
                Logger.Error(ex, "Failed to turn on EndpointProtectionSdk Firewall");
            }
        }

        private async Task<PurchaseFlowResult> ShowUpsellFlowAsync()
        {
            var result = await _upsellFlow.RunAsync();
            // Called after the flow ends whatever its result, so the proxy shows its status page
            // even when the purchase did not succeed.
            _proxyViewModel.ShowStatusPage();
            return result;
        }

        private void SetNetworkProfile(NetworkItem network)
        {
            // The command parameter comes from the view and may be null; in that case nothing is
            // sent to the model.
            if (network == null)
            {
                return;
            }
            // Sends the category already held on the item, so the binding must have updated
            // network.Category before the command runs.
            _firewallModel.SetNetworkCategory(network.NetworkId, network.Category);
        }

        private void ToggleWindowsFirewall()
        {
            // turn off requires confirmation from the end user
            if (IsWindowsFirewallActive && _userAccountControl.ConfirmElevation())
            {
                // Reached only when the firewall is on and the elevation prompt is confirmed.
                _firewallModel.TurnOff();
            }
            else
            {
                // Reached when the firewall is off, and also when it is on but ConfirmElevation
                // returned false.
                _firewallModel.TurnOn();
            }
        }
    }
}
