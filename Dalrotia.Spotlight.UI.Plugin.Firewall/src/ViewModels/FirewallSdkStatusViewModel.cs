/*
 * Shows the integrated firewall's premium status page and keeps it in step with the firewall
 * model. The constructor wires the commands and four feed subscriptions. OnShowView then reads the
 * network name directly and asks the model to refresh status and rules, whose values arrive
 * through StatusFeed and RulesFeed on the UI scheduler. Status updates go through SetUiStatus,
 * which recomputes every derived text and style. Rule updates pass through a sort, top-five and
 * bind pipeline before RefreshAppRules refreshes the rule texts. Page switches to the rule lists
 * go through the proxy view model, and turning the firewall off waits for a modal confirmation.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive;
    using System.Reactive.Concurrency;
    using System.Reactive.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using Dalrotia.Spotlight.Common.Interface;
    using Dalrotia.Spotlight.Common.Interface.Services;
    using Dalrotia.Spotlight.Common.Utils.Features;
    using Dalrotia.Spotlight.Core.Ui.Navigation;
    using Dalrotia.Spotlight.Core.Ui.Resources;
    using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
    using Dalrotia.Spotlight.UI.Common.EventArgs;
    using Dalrotia.Spotlight.UI.Common.Extensions;
    using Dalrotia.Spotlight.UI.Common.ViewModels;
    using Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.ModalDialog;
    using Dalrotia.Spotlight.UI.ViewModels.Helper;
    using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;
    using DryIocAttributes;
    using DynamicData;
    using DynamicData.Binding;
    using Prism.Commands;
    using Prism.Mvvm;
    using Services;
    using UI.Common.Enumerations;
    using UI.Common.Interfaces;
    using UI.Common.Navigation;
    using UI.Resources;
    using UI.ViewModels.ViewModels.Pages;

    /// <summary>
    /// Premium status page for the integrated firewall. It shows the on/off state, the current
    /// network and up to five monitored apps, and it asks for confirmation before the firewall is
    /// turned off.
    /// </summary>
    [ExportEx]
    [NavigationAttribute(typeof(FirewallProxyViewModel))]
    internal sealed class FirewallSdkStatusViewModel : ViewModel
    {
        private readonly IFirewallModel _firewallModel;
        private readonly IFirewallProxyViewModel _proxyViewModel;
        private readonly INavigationService _navigationService;
        private readonly ITranslator _translator;
        private readonly IMessageBox _messageBox;
        private readonly IReadOnlyProductFeatureSet _productFeatureSet;
        private readonly IAppResources _appResources;

        /// <summary>
        /// Backing fields for the bound state; only the first two change through SetProperty.
        /// </summary>
        private bool _isFirewallActive;
        private bool _appRulesAvailable;
        /// <summary>
        /// Written by the Do steps of the rules pipeline without change notification, so
        /// AppsMonitored and AppsMore show new values only after RefreshAppRules raises them. With
        /// 8 rules, the first Do stores 8 and Top(5) keeps 5, so the second stores 3; with 4 rules
        /// it stores 0.
        /// </summary>
        private int _totalAppsCount;
        private int _remainingAppsCount;
        /// <summary>
        /// Set only by RefreshConnectionStatus from the model; null or empty means no network.
        /// </summary>
        private string _connectedNetworkName;

        public FirewallSdkStatusViewModel(
            IFirewallModel firewallModel,
            IFirewallProxyViewModel proxyViewModel,
            INavigationService navigationService,
            ITelemetryServiceClient telemetry,
            ITranslator translator,
            IMessageBox messageBox,
            [ImportEx("UiScheduler")] IScheduler uiScheduler,
            IReadOnlyProductFeatureSet productFeatureSet,
            IAppResources appResources)
            : base(telemetry, translator)
        {
            // Created before the subscriptions below because the rules pipeline binds into this
            // collection.
            AppRulePaths = new ObservableCollectionExtended<string>();
            _firewallModel = firewallModel;
            _proxyViewModel = proxyViewModel;
            _navigationService = navigationService;
            _translator = translator;
            _messageBox = messageBox;
            _productFeatureSet = productFeatureSet;
            _appResources = appResources;

            // Goes straight to the security tiles through the navigation service, the same target
            // as the first breadcrumb, rather than through the proxy.
            BackCommand = new DelegateCommand(() => _navigationService.NavigateTo<SecurityTilesViewModel>());
            ManageAppRulesButtonCommand = new DelegateCommand(ManageRules);
            ManageIpRulesButtonCommand = new DelegateCommand(ManageIpRules);
            StatusButtonCommand = new DelegateCommand(ToggleStatus);
            HowDoesItWorkCommand = new DelegateCommand(ShowHowDoesItWork);

            // Built once here; the private setter means the list is not replaced later.
            InitBreadCrumbNavigation();

            // The feeds are marshalled to the UI scheduler because their handlers update bound
            // properties and AppRulePaths.
            RegisterDisposable(
                firewallModel.ConfigurationChangedFeed
                    .ObserveOn(uiScheduler)
                    .Subscribe(_ => RefreshConnectionStatus()),

                firewallModel.StatusFeed
                    .ObserveOn(uiScheduler)
                    .Subscribe(isActive => { SetUiStatus(isActive.GetValueOrDefault()); StatusButtonCommand?.UpdateCommand(); }),

                firewallModel
                    .RulesFeed
                    .Sort(SortExpressionComparer<Rule>.Descending(x => x.AppCategory).ThenByAscending(x => x.Description), resetThreshold: 100)
                    .Do(x => _totalAppsCount = x.SortedItems.Count)
                    .Top(5)
                    .Do(x => _remainingAppsCount = _totalAppsCount - x.SortedItems.Count)
                    .Transform(x => x.AppPath)
                    .ObserveOn(uiScheduler)
                    .Bind(AppRulePaths)
                    .Subscribe(_ => RefreshAppRules()),

                translator.LanguageChangeFeed
                    .Subscribe(_ => RaiseAllPropertiesChanged())
            );
        }

        /// <summary>
        /// Holds the two crumbs from InitBreadCrumbNavigation.
        /// </summary>
        public List<BreadCrumbItem> BreadCrumbItems { get; private set; }

        /// <summary>
        /// Holds at most five app paths, ordered by descending AppCategory, then ascending
        /// Description.
        /// </summary>
        public ObservableCollectionExtended<string> AppRulePaths { get; }

        /// <summary>
        /// This and the following status properties are computed on each read and raise no
        /// notification themselves; SetUiStatus raises them all when IsFirewallActive changes.
        /// </summary>
        public string StatusTitle => _translator.Translate(IsFirewallActive ? "FirewallSdkStatusBannerOnTitle" : "FirewallSdkStatusBannerOffTitle");

        public string StatusSubTitle => _translator.Translate(IsFirewallActive ? "FirewallSdkStatusBannerOnSubtitle" : "FirewallSdkStatusBannerOffSubtitle");

        public string StatusButtonText => _translator.Translate(IsFirewallActive ? "FirewallBannerOnButton" : "FirewallBannerOffButton");

        public StatusBarStyle StatusBarStyle => IsFirewallActive ? StatusBarStyle.Green : StatusBarStyle.Red;

        /// <summary>
        /// The two button styles swap roles: with the firewall on, Back is primary and the status
        /// button secondary; with it off, the status button becomes primary.
        /// </summary>
        public Style BackButtonStyle => _appResources.TryFindOrDefault<Style>(IsFirewallActive ? "PrimaryButton" : "SecondaryButton");

        public Style StatusButtonStyle => _appResources.TryFindOrDefault<Style>(IsFirewallActive ? "SecondaryButton" : "PrimaryButton");

        /// <summary>
        /// Uses the stored network name, so it changes only when RefreshConnectionStatus has read a
        /// new name and raised this property.
        /// </summary>
        public string ConnectionStatusTitle => IsConnectedToNetwork
            ? _translator.TranslateFormat("FirewallSdkStatusConnectedToTitle", _connectedNetworkName)
            : _translator.Translate("FirewallSdkStatusNotConnectedToTitle");

        public SolidColorBrush ConnectionStatusBrush => _appResources.TryFindOrDefault<SolidColorBrush>(IsConnectedToNetwork ? "GoodStateTextBrush" : "TitleTextBrush");

        /// <summary>
        /// Depends on AppRulesAvailable; raised again by RefreshAppRules after each rules update.
        /// </summary>
        public string AppRulesTitle => _translator.Translate(AppRulesAvailable ? "FirewallSdkStatusAppRulesTitle" : "FirewallSdkStatusNoAppRulesTitle");

        public string AppRulesDescription => _translator.Translate(AppRulesAvailable ? "FirewallSdkStatusAppRulesDescription" : "FirewallSdkStatusNoAppRulesDescription");

        /// <summary>
        /// With zero apps this returns an empty string rather than a formatted count.
        /// </summary>
        public string AppsMonitored => _totalAppsCount > 0 ? _translator.TranslateFormat("FirewallSdkStatusAppRulesCount", _totalAppsCount) : string.Empty;

        /// <summary>
        /// Empty when five or fewer rules exist, because Top(5) then leaves nothing over.
        /// </summary>
        public string AppsMore => _remainingAppsCount > 0 ? _translator.TranslateFormat("FirewallSdkStatusAppRulesMore", _remainingAppsCount) : string.Empty;

        /// <summary>
        /// Set from RefreshAppRules; SetProperty notifies only this property, so dependent texts
        /// are raised there.
        /// </summary>
        public bool AppRulesAvailable
        {
            get => _appRulesAvailable;
            set => SetProperty(ref _appRulesAvailable, value);
        }

        /// <summary>
        /// Set by SetUiStatus from StatusFeed values, not by the toggle command.
        /// </summary>
        public bool IsFirewallActive
        {
            get => _isFirewallActive;
            set => SetProperty(ref _isFirewallActive, value);
        }

        /// <summary>
        /// A null result from the feature set is treated as hidden.
        /// </summary>
        public bool IsIntruderProtectionVisible => _productFeatureSet.Contains("IntegratedIntruderProtection") ?? false;

        public ICommand BackCommand { get; }

        public ICommand ManageAppRulesButtonCommand { get; }

        public ICommand ManageIpRulesButtonCommand { get; }

        /// <summary>
        /// After each StatusFeed value the feed handler calls UpdateCommand on this command, so its
        /// state follows the latest status.
        /// </summary>
        public ICommand StatusButtonCommand { get; }

        public ICommand HowDoesItWorkCommand { get; }

        /// <summary>
        /// Both null and an empty name count as not connected.
        /// </summary>
        private bool IsConnectedToNetwork => !string.IsNullOrEmpty(_connectedNetworkName);

        /// <summary>
        /// The connection name is read straight away. Status and rules are only requested here, and
        /// the values come back through the subscribed feeds.
        /// </summary>
        public override void OnShowView(object previousViewModel)
        {
            base.OnShowView(previousViewModel);
            RefreshConnectionStatus();
            // Neither call returns a value here; results come back through StatusFeed and
            // RulesFeed.
            _firewallModel.RefreshStatus();
            _firewallModel.RefreshRules();
        }

        /// <summary>
        /// When the base provides a key, it is prefixed with "security_"; with no key, Select
        /// leaves the result empty.
        /// </summary>
        protected override Functional.Maybe<string> GetTrackingKey() => base.GetTrackingKey().Select(key => $"security_{key}");

        private void ShowHowDoesItWork()
        {
            // Telemetry is sent before the dialog is resolved and shown.
            TelemetryService.ButtonClick("firewall_sdk_how_does_it_work");

            // The page is shown through the message box as a modal dialog.
            var viewModel = GetViewModel<HowDoesItWorkViewModel>();
            _messageBox.Show(viewModel);
        }

        private void ManageRules()
        {
            // The proxy does the page switch, so its slide animation and page order apply.
            TelemetryService.ButtonClick("firewall_sdk_manage_app_rules");
            _proxyViewModel.ShowRulesListPage();
        }

        private void ManageIpRules()
        {
            TelemetryService.ButtonClick("firewall_sdk_manage_ip_rules");
            _proxyViewModel.ShowIpRulesListPage();
        }

        private void RefreshConnectionStatus()
        {
            // Read synchronously from the model, then both connection properties are raised
            // together.
            _connectedNetworkName = _firewallModel.GetConnectionName();
            RaisePropertyChanged(nameof(ConnectionStatusTitle));
            RaisePropertyChanged(nameof(ConnectionStatusBrush));
        }

        private void RefreshAppRules()
        {
            // Runs after Bind has updated AppRulePaths, so this reflects the top-five list
            // currently shown.
            AppRulesAvailable = AppRulePaths.Any();
            RaisePropertyChanged(nameof(AppRulesTitle));
            RaisePropertyChanged(nameof(AppRulesDescription));
            RaisePropertyChanged(nameof(AppsMonitored));
            RaisePropertyChanged(nameof(AppsMore));
        }

        private void InitBreadCrumbNavigation()
        {
            // Two crumbs: the security menu entry, then the firewall title for this page.
            BreadCrumbItems = new List<BreadCrumbItem>
            {
                new BreadCrumbItem
                {
                    // Only the first crumb can navigate. The last crumb is the current page.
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

        private void ToggleStatus()
        {
            // Only turning the firewall off asks for confirmation. Turning it on takes effect
            // straight away.
            if (IsFirewallActive)
            {
                // The confirmation dialog view model is resolved on each turn-off request.
                var viewModel = GetViewModel<TurnOffConfirmationViewModel>();
                _messageBox.Show(
                    viewModel,
                    Translation.Translate("FirewallSdkTurnOffDialogTitle"),
                    Translation.Translate("FirewallSdkTurnOffDialogSubtitle"),
                    (ModalDialogResultEventArgs args) =>
                    {
                        // Any result other than Confirmed, such as a cancelled or closed dialog,
                        // leaves the firewall on.
                        if (args.Result != ModalDialogResult.Confirmed)
                        {
                            // Returning here leaves IsFirewallActive and the model unchanged.
                            return;
                        }

                        // The UI is not changed here. It updates when StatusFeed reports the new
                        // state.
                        _firewallModel.TurnOff();
                    });
            }
            else
            {
                // IsFirewallActive is not set here either; the page switches to the on state once
                // StatusFeed reports it.
                _firewallModel.TurnOn();
            }
        }

        /// <summary>
        /// The StatusFeed handler passes false when the feed value is null, so an unknown state is
        /// shown as off.
        /// </summary>
        private void SetUiStatus(bool isFirewallActive)
        {
            // SetProperty raises IsFirewallActive itself; the raise that follows covers the
            // properties computed from it.
            IsFirewallActive = isFirewallActive;
            // Every status-dependent text, style and brush is derived from IsFirewallActive, so
            // all of them are raised together.
            RaiseAllPropertiesChanged();
        }
    }
}
