using System;
using System.Collections.Generic;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Common.Extensions;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.Firewall.Services;
using Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.AppRulesList;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;
using DryIocAttributes;
using DynamicData;
using DynamicData.Binding;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels
{
    /// <summary>
    /// The list of app rules by app name; each row changes or removes its rule through the app
    /// rule action handler.
    /// </summary>
    [ExportEx]
    [Navigation(typeof(FirewallProxyViewModel))]
    internal sealed class FirewallAppRulesViewModel : ViewModel
    {
        private readonly IFirewallModel _firewallModel;
        private readonly IFirewallProxyViewModel _proxyViewModel;
        private readonly INavigationService _navigationService;

        public FirewallAppRulesViewModel(
            IFirewallModel firewallModel,
            IFirewallProxyViewModel proxyViewModel,
            IAppRuleActionHandler ruleActionHandler,
            INavigationService navigationService,
            ITelemetryServiceClient telemetry,
            ITranslator translator,
            [ImportEx("UiScheduler")] IScheduler uiScheduler)
            : base(telemetry, translator)
        {
            _firewallModel = firewallModel;
            _proxyViewModel = proxyViewModel;
            _navigationService = navigationService;

            AddRuleCommand = ruleActionHandler.AddCommand;
            UpdateRuleCommand = ruleActionHandler.UpdateCommand;
            RemoveRuleCommand = ruleActionHandler.RemoveCommand;
            RemoveAllCommand = ruleActionHandler.RemoveAllCommand;
            ShowRuleDetailsCommand = new DelegateCommand<IAppRuleItemViewModel>(ShowRuleDetails);
            BackCommand = new DelegateCommand(NavigateBack);

            InitBreadCrumbNavigation();

            RegisterDisposable(
                _firewallModel.RulesFeed
                    .Transform(rule => (IAppRuleItemViewModel)new AppRuleItemViewModel(rule, translator))
                    .Sort(SortExpressionComparer<IAppRuleItemViewModel>.Ascending(x => x.Name), resetThreshold: 100)
                    .ObserveOn(uiScheduler)
                    .Bind(AppRules)
                    .Subscribe());
        }

        public List<BreadCrumbItem> BreadCrumbs { get; private set; }
        public ICommand RemoveAllCommand { get; }
        public ICommand BackCommand { get; }
        public ICommand AddRuleCommand { get; }
        public ICommand UpdateRuleCommand { get; }
        public ICommand RemoveRuleCommand { get; }
        public ICommand ShowRuleDetailsCommand { get; }
        public IObservableCollection<IAppRuleItemViewModel> AppRules { get; } =
            new ObservableCollectionExtended<IAppRuleItemViewModel>();

        public override void OnShowView(object previousViewModel)
        {
            base.OnShowView(previousViewModel);
            _firewallModel.RefreshRules();
        }

        protected override Dalrotia.Functional.Maybe<string> GetTrackingKey() =>
            base.GetTrackingKey().Select(key => "security_" + key);

        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            AppRules.ForEach(rule => rule.RaiseTranslatablePropertiesChanged());
        }

        private void InitBreadCrumbNavigation()
        {
            BreadCrumbs = new List<BreadCrumbItem>
            {
                new BreadCrumbItem
                {
                    CanNavigateTo = true,
                    LocId = "MainMenuSecurity",
                    NavigationCommand = new DelegateCommand(() => _navigationService.NavigateTo<SecurityTilesViewModel>())
                },
                new BreadCrumbItem
                {
                    CanNavigateTo = true,
                    LocId = "AvFirewallTitle",
                    NavigationCommand = new DelegateCommand(_proxyViewModel.ShowStatusPage)
                },
                new BreadCrumbItem
                {
                    CanNavigateTo = false,
                    LocId = "FirewallAppRulesTitle"
                }
            };
        }

        private void ShowRuleDetails(IAppRuleItemViewModel rule)
        {
            TelemetryService.ButtonClick("firewall_sdk_app_rule_details");
            _proxyViewModel.ShowRuleDetails(rule.AppPath);
        }

        private void NavigateBack()
        {
            TelemetryService.ButtonClick("firewall_sdk_app_rules_back");
            _proxyViewModel.ShowStatusPage();
        }
    }
}
