using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Plugin.Firewall.Common.Common;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Plugin.Firewall.Services;
using Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.AppRulesList;
using Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.Interfaces;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;
using DryIocAttributes;
using DynamicData;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels
{
    /// <summary>
    /// Details of the rule of one app, found by the app's path; the app counterpart of the IP rule
    /// details page.
    /// </summary>
    [ExportEx]
    [ExportEx(typeof(IFirewallAppRuleDetailsViewModel))]
    [Navigation(typeof(FirewallProxyViewModel))]
    internal sealed class FirewallAppRuleDetailsViewModel : SecurityViewModelBase, IFirewallAppRuleDetailsViewModel
    {
        private readonly IFirewallModel _firewallModel;
        private readonly IFirewallProxyViewModel _proxyViewModel;
        private readonly INavigationService _navigationService;

        private readonly Subject<string> _appPath = new Subject<string>();

        private DetailsMode _mode;
        private Rule _rule;

        public FirewallAppRuleDetailsViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslator translator,
            IProduct product,
            IFirewallModel firewallModel,
            IFirewallProxyViewModel proxyViewModel,
            INavigationService navigationService,
            IAppRuleActionHandler ruleActionHandler,
            [ImportEx("UiScheduler")] IScheduler uiScheduler)
            : base(telemetryService, translator, product)
        {
            _firewallModel = firewallModel;
            _proxyViewModel = proxyViewModel;
            _navigationService = navigationService;

            InitBreadCrumbNavigation();

            AddRuleCommand = ruleActionHandler.AddCommand;
            UpdateRuleStatusCommand = ruleActionHandler.UpdateCommand;
            RemoveRuleCommand = ruleActionHandler.RemoveCommand;
            BackCommand = new DelegateCommand(_proxyViewModel.ShowRulesListPage);

            // Only the latest path feeds Bind; the rule of that app is taken from the rules feed
            // whenever the list changes.
            RegisterDisposable(
                _appPath,
                _appPath
                    .DistinctUntilChanged()
                    .Select(appPath => _firewallModel.RulesFeed
                        .ToCollection()
                        .Select(rules => rules.FirstOrDefault(rule => string.Equals(rule.AppPath, appPath, StringComparison.OrdinalIgnoreCase))))
                    .Switch()
                    .Where(rule => rule != null)
                    .ObserveOn(uiScheduler)
                    .Subscribe(Bind));
        }

        public List<BreadCrumbItem> BreadCrumbItems { get; private set; }

        public ICommand UpdateRuleStatusCommand { get; }

        public ICommand AddRuleCommand { get; }

        public ICommand RemoveRuleCommand { get; }

        public ICommand BackCommand { get; }

        public string RuleId => _rule?.Id;

        public string Name => _rule?.Description;

        public string AppPath => _rule?.AppPath;

        public TrustLevel TrustLevel => _rule?.TrustLevel ?? default(TrustLevel);

        public RuleActionState RuleActionState
        {
            get => GetProperty<RuleActionState>();
            set => SetProperty(value);
        }

        public bool IsBlockedOnce
        {
            get => GetProperty<bool>();
            set => SetProperty(value);
        }

        /// <summary>
        /// What the service knows of the app (version, company, signature...); null when it has
        /// nothing.
        /// </summary>
        public RuleDetails Details
        {
            get => GetProperty<RuleDetails>();
            set => SetProperty(value);
        }

        public string Title => Translation.TranslateFormat("FirewallAppRuleDetailsTitle", Name);

        /// <summary>
        /// The mode is stored before the path is pushed, because Bind(Rule) reads it when the rule
        /// arrives.
        /// </summary>
        public void Bind(string appPath, DetailsMode mode)
        {
            _mode = mode;
            _appPath.OnNext(appPath);
        }

        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            RaiseAllPropertiesChanged();
        }

        private void Bind(Rule rule)
        {
            _rule = rule;
            Details = _firewallModel.GetRuleDetails(rule.Id).ValueOrDefault();
            RuleActionState = new RuleActionState(rule.RuleAction);
            var isBlockedAutomatically = rule.RuleAction == RuleAction.Auto;
            IsBlockedOnce = isBlockedAutomatically;
            RaisePropertyChanged(nameof(RuleId));
            RaisePropertyChanged(nameof(Name));
            RaisePropertyChanged(nameof(AppPath));
            RaisePropertyChanged(nameof(TrustLevel));
            RaisePropertyChanged(nameof(Title));

            // As on the IP rule page, the add dialog opens once for an automatically blocked app.
            if (isBlockedAutomatically && _mode == DetailsMode.ShowAddDialog)
            {
                AddRuleCommand.Execute(this);
                _mode = DetailsMode.Default;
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
                    CanNavigateTo = true,
                    LocId = "AvFirewallTitle",
                    NavigationCommand = new DelegateCommand(_proxyViewModel.ShowStatusPage)
                },
                new BreadCrumbItem
                {
                    CanNavigateTo = true,
                    LocId = "FirewallAppRulesTitle",
                    NavigationCommand = new DelegateCommand(_proxyViewModel.ShowRulesListPage)
                },
                new BreadCrumbItem
                {
                    CanNavigateTo = false,
                    LocId = "FirewallAppRuleDetailsBreadCrumb"
                }
            };
        }
    }
}
