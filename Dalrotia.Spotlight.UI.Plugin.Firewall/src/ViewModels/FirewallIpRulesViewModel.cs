/*
 * Runs the firewall IP rules list page. The constructor subscribes to the model's rule feed, wraps
 * each rule in a row view model, moves the change sets to the UI scheduler, sorts them and binds
 * them into IpRules. Rows blocked once come first, then the others by newest original
 * last-modified date. The rule commands come from the shared action handler, while the details and
 * back commands go through the proxy view model. _lastModifiedDates is shared by the pipeline and
 * OnShowView: the pipeline rebuilds it after each change set, and OnShowView empties it before
 * asking the model to refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Common.Extensions;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.Firewall.Services;
using Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.IpRulesList;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;
using DryIocAttributes;
using DynamicData;
using DynamicData.Binding;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels
{
    [ExportEx]
    [Navigation(typeof(FirewallProxyViewModel))]
    internal sealed class FirewallIpRulesViewModel : ViewModel
    {
        private readonly IFirewallModel _firewallModel;
        private readonly IFirewallProxyViewModel _proxyViewModel;
        private readonly INavigationService _navigationService;

        /// <summary>
        /// Maps a rule id to the date its row carried when it was last listed. The dictionary is
        /// replaced whole and never edited. Rules blocked once are left out, so they always take
        /// their fresh date. Example: a rule listed with date T1 that updates with date T2 keeps T1
        /// and holds its place, until the page is shown again.
        /// </summary>
        private IReadOnlyDictionary<string, DateTime> _lastModifiedDates =
            new Dictionary<string, DateTime>();

        public FirewallIpRulesViewModel(
            IFirewallModel firewallModel,
            IFirewallProxyViewModel proxyViewModel,
            IIpRuleActionHandler ruleActionHandler,
            INavigationService navigationService,
            ITelemetryServiceClient telemetry,
            ITranslator translator,
            [Import("UiScheduler")] IScheduler uiScheduler)
            : base(telemetry, translator)
        {
            _firewallModel = firewallModel;
            _proxyViewModel = proxyViewModel;
            _navigationService = navigationService;

            // Add, update and remove are the handler's own commands, so their enablement comes
            // straight from the handler.
            AddRuleCommand = ruleActionHandler.AddCommand;
            UpdateRuleCommand = ruleActionHandler.UpdateCommand;
            RemoveRuleCommand = ruleActionHandler.RemoveCommand;
            ShowRuleDetailsCommand = new DelegateCommand<IpRuleViewModel>(
                ShowRuleDetails);
            BackCommand = new DelegateCommand(NavigateBack);

            // Composite runs the tracking click and the real remove-all together; CompositeCommand
            // can execute only when both can.
            var compositeCommand = new CompositeCommand();
            // This DelegateCommand has no can-execute check, so the composite's availability
            // follows only the handler's remove-all command.
            compositeCommand.RegisterCommand(new DelegateCommand(TrackRemoveAllClick));
            compositeCommand.RegisterCommand(ruleActionHandler.RemoveAllCommand);
            RemoveAllCommand = compositeCommand;

            // Built in the constructor, because the breadcrumb commands capture the proxy and
            // navigation services that were just assigned.
            InitBreadCrumbNavigation();

            // Rules are wrapped, moved to the UI thread, sorted and bound into IpRules;
            // DisposeMany disposes wrappers as they leave the list.
            RegisterDisposable(
                _firewallModel.IpRulesFeed
                    .Transform(
                        rule => (IIpRuleViewModel)new IpRuleViewModel(rule))
                    .ObserveOn(uiScheduler)
                    // Keep original last modified date for already listed rules
                    .Transform(rule =>
                        _lastModifiedDates.TryGetValue(rule.RuleId,
                            out var lastModified)
                            ? rule.WithOriginalLastModified(lastModified)
                            : rule)
                    .Sort(SortExpressionComparer<IIpRuleViewModel>
                            .Descending(x => x.IsBlockedOnce)
                            .ThenByDescending(x => x.OriginalLastModified),
                        resetThreshold: 100)
                    .Bind(IpRules)
                    .Do(_ => _lastModifiedDates = IpRules
                        .Where(rule => !rule.IsBlockedOnce)
                        .ToDictionary(
                            rule => rule.RuleId,
                            rule => rule.OriginalLastModified))
                    .DisposeMany()
                    .Subscribe());
        }

        public List<BreadCrumbItem> BreadCrumbs { get; private set; }
        public ICommand RemoveAllCommand { get; }
        public ICommand BackCommand { get; }
        public ICommand UpdateRuleCommand { get; }
        public ICommand RemoveRuleCommand { get; }
        public ICommand ShowRuleDetailsCommand { get; }
        public ICommand AddRuleCommand { get; }
        /// <summary>
        /// Filled only by the pipeline's Bind on the UI scheduler. The Do step that follows reads
        /// it, so it already holds the sorted rows when the dates are rebuilt.
        /// </summary>
        public IObservableCollection<IIpRuleViewModel> IpRules { get; } =
            new ObservableCollectionExtended<IIpRuleViewModel>();

        public override void OnShowView(object previousViewModel)
        {
            base.OnShowView(previousViewModel);

            // Clearing the remembered dates before refreshing lets the list re-sort by current
            // dates each time the page is shown.
            _lastModifiedDates = new Dictionary<string, DateTime>();
            // The refresh comes after the reset, so updates it triggers are not pinned to the
            // dates from the previous visit.
            _firewallModel.RefreshIpRules();
        }

        /// <summary>
        /// Prefixes the base key, so a missing base key stays missing.
        /// </summary>
        protected override Dalrotia.Functional.Maybe<string> GetTrackingKey() =>
            base.GetTrackingKey().Select(key => "security_" + key);

        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();

            // Each row re-raises only its translated texts; the collection itself is unchanged.
            IpRules.ForEach(rule => rule.RaiseTranslatablePropertiesChanged());
        }

        /// <summary>
        /// Three levels: the security tiles, the firewall status and this page. The last item is
        /// the current page, so it has no command and cannot be clicked.
        /// </summary>
        private void InitBreadCrumbNavigation()
        {
            BreadCrumbs = new List<BreadCrumbItem>
            {
                new BreadCrumbItem
                {
                    CanNavigateTo = true,
                    LocId = "MainMenuSecurity",
                    NavigationCommand = new DelegateCommand(
                        () => _navigationService.NavigateTo<SecurityTilesViewModel>())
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
                    LocId = "FirewallIpRulesTitle"
                }
            };
        }

        /// <summary>
        /// Parameter must be the concrete IpRuleViewModel the command was typed for.
        /// </summary>
        private void ShowRuleDetails(IpRuleViewModel appRuleItem)
        {
            // Telemetry is sent before navigating. Only the row's RuleId is passed on to the proxy
            // view model.
            TelemetryService.ButtonClick("firewall_sdk_ip_rule_details");
            _proxyViewModel.ShowIpRuleDetails(appRuleItem.RuleId);
        }

        private void NavigateBack()
        {
            // This goes to the same status page as the second breadcrumb, but it also records the
            // back click.
            TelemetryService.ButtonClick("firewall_sdk_ip_rules_back");
            _proxyViewModel.ShowStatusPage();
        }

        private void TrackRemoveAllClick()
        {
            // This is the first command in the composite, so the click is tracked together with
            // every remove-all.
            TelemetryService.ButtonClick("firewall_sdk_ip_rules_remove_all");
        }
    }
}
