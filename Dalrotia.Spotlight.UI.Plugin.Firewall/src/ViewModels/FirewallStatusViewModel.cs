using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Common.Enumerations;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.UAC;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.Firewall.Services;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;
using DryIocAttributes;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels
{
    /// <summary>
    /// Status page of the Windows firewall, for products with the integrated firewall page but
    /// without the protection SDK: whether it is on, the current network, and a button that turns
    /// it on, or off after the user confirms elevation.
    /// </summary>
    [ExportEx]
    [Navigation(typeof(FirewallProxyViewModel))]
    internal sealed class FirewallStatusViewModel : ViewModel
    {
        private readonly IFirewallModel _firewallModel;
        private readonly INavigationService _navigationService;
        private readonly IUserAccountControl _userAccountControl;

        private bool _isFirewallActive;
        private string _connectionName;

        public FirewallStatusViewModel(
            IFirewallModel firewallModel,
            INavigationService navigationService,
            IUserAccountControl userAccountControl,
            ITelemetryServiceClient telemetry,
            ITranslator translator,
            [ImportEx("UiScheduler")] IScheduler uiScheduler)
            : base(telemetry, translator)
        {
            _firewallModel = firewallModel;
            _navigationService = navigationService;
            _userAccountControl = userAccountControl;

            StatusButtonCommand = new DelegateCommand(ToggleStatus);
            BackCommand = new DelegateCommand(() => _navigationService.NavigateTo<SecurityTilesViewModel>());
            InitBreadCrumbNavigation();

            RegisterDisposable(
                firewallModel.StatusFeed
                    .ObserveOn(uiScheduler)
                    .Subscribe(isActive => IsFirewallActive = isActive.GetValueOrDefault()),
                firewallModel.ConfigurationChangedFeed
                    .ObserveOn(uiScheduler)
                    .Subscribe(_ => RefreshConnection()));
        }

        public List<BreadCrumbItem> BreadCrumbItems { get; private set; }

        public ICommand StatusButtonCommand { get; }

        public ICommand BackCommand { get; }

        public bool IsFirewallActive
        {
            get => _isFirewallActive;
            private set
            {
                if (SetProperty(ref _isFirewallActive, value))
                {
                    RaiseAllPropertiesChanged();
                }
            }
        }

        public StatusBarStyle StatusBarStyle => IsFirewallActive ? StatusBarStyle.Green : StatusBarStyle.Red;

        public string StatusTitle => Translation.Translate(IsFirewallActive ? "FirewallBannerOnTitle" : "FirewallBannerOffTitle");

        public string StatusSubTitle => Translation.Translate(IsFirewallActive ? "FirewallBannerOnSubtitle" : "FirewallBannerOffSubtitle");

        public string StatusButtonText => Translation.Translate(IsFirewallActive ? "FirewallBannerOnButton" : "FirewallBannerOffButton");

        public string ConnectionName
        {
            get => _connectionName;
            private set => SetProperty(ref _connectionName, value);
        }

        public override void OnShowView(object previousViewModel)
        {
            base.OnShowView(previousViewModel);
            RefreshConnection();
            _firewallModel.RefreshStatus();
        }

        protected override Dalrotia.Functional.Maybe<string> GetTrackingKey() => base.GetTrackingKey().Select(key => $"security_{key}");

        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            RaiseAllPropertiesChanged();
        }

        private void RefreshConnection()
        {
            ConnectionName = _firewallModel.GetConnectionName();
        }

        /// <summary>
        /// Turning the firewall off needs the user's elevation; turning it on does not. The page
        /// changes when the status feed reports the new state.
        /// </summary>
        private void ToggleStatus()
        {
            if (IsFirewallActive)
            {
                if (_userAccountControl.ConfirmElevation())
                {
                    _firewallModel.TurnOff();
                }
            }
            else
            {
                _firewallModel.TurnOn();
            }
        }

        private void InitBreadCrumbNavigation()
        {
            BreadCrumbItems = new List<BreadCrumbItem>
            {
                new BreadCrumbItem
                {
                    CanNavigateTo = true,
                    LocId = "MainMenuSecurity",
                    NavigationCommand = new DelegateCommand(() => _navigationService.NavigateTo<SecurityTilesViewModel>())
                },
                new BreadCrumbItem
                {
                    CanNavigateTo = false,
                    LocId = "AvFirewallTitle"
                }
            };
        }
    }
}
