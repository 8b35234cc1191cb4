/*
 * Shows the details of one firewall IP rule. The public Bind stores the display mode and pushes a
 * rule id into a subject. The constructor's pipeline watches that id in the model's rule feed and,
 * on the UI scheduler, calls the private Bind with each non-null rule. The private Bind fills
 * IpAddress, RuleActionState, IsBlockedOnce and Ports from the rule and its fetched details. In
 * ShowAddDialog mode, an automatically blocked rule runs the add command once, and the mode then
 * drops back to Default. The breadcrumbs and the back command lead to the security tiles page or
 * to pages shown by the proxy view model.
 */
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
using Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.IpRulesList;
using Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels.Interfaces;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;
using DryIocAttributes;
using DynamicData;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels
{
    [ExportEx]
    [ExportEx(typeof(IFirewallIpRuleDetailsViewModel))]
    [Navigation(typeof(FirewallProxyViewModel))]
    internal sealed class FirewallIpRuleDetailsViewModel : SecurityViewModelBase, IFirewallIpRuleDetailsViewModel
    {
        #region Private members

        private readonly IFirewallModel _firewallModel;
        private readonly IFirewallProxyViewModel _proxyViewModel;
        private readonly INavigationService _navigationService;

        /// <summary>
        /// Carries requested rule ids into the watch pipeline; a plain Subject keeps no value, so
        /// only ids pushed after the constructor subscribes reach the private Bind.
        /// </summary>
        private readonly Subject<string> _ruleId = new Subject<string>();

        /// <summary>
        /// Read by the private Bind and reset to Default after the add command runs, so later feed
        /// updates for the same rule don't run it again.
        /// </summary>
        private DetailsMode _mode;
        private IpRule _rule;
        /// <summary>
        /// Last fetched details, reused when a new lookup yields no value; the Id filter in the
        /// private Bind keeps another rule's details from being shown.
        /// </summary>
        private IpRuleDetails _ruleDetails;

        #endregion
        #region Ctors

        public FirewallIpRuleDetailsViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslator translator,
            IProduct product,
            IFirewallModel firewallModel,
            IFirewallProxyViewModel proxyViewModel,
            INavigationService navigationService,
            IIpRuleActionHandler ruleActionHandler,
            [ImportEx("UiScheduler")] IScheduler uiScheduler)
            : base(telemetryService, translator, product)
        {
            _firewallModel = firewallModel;
            _proxyViewModel = proxyViewModel;
            _navigationService = navigationService;

            // Must follow the field assignments: the status and list breadcrumb commands build
            // delegates from _proxyViewModel at this point.
            InitBreadCrumbNavigation();

            // Both commands come from the shared action handler; the private Bind executes
            // AddRuleCommand with this view model as its parameter.
            AddRuleCommand = ruleActionHandler.AddCommand;
            UpdateRuleStatusCommand = ruleActionHandler.UpdateCommand;

            BackCommand = new DelegateCommand(
                _proxyViewModel.ShowIpRulesListPage);

            // The subject is registered for disposal with the pipeline; re-binding the same id
            // watches it afresh, so a later visit in add-dialog mode reaches Bind, and Switch
            // drops the watch on the previous rule so only the latest id feeds Bind.
            RegisterDisposable(
                _ruleId,
                _ruleId
                    .Select(ruleId => _firewallModel.IpRulesFeed.WatchValue(ruleId))
                    .Switch()
                    .Where(rule => rule != null)
                    .ObserveOn(uiScheduler)
                    .Subscribe(Bind));
        }

        #endregion
        #region Public properties

        public List<BreadCrumbItem> BreadCrumbItems { get; private set; }

        public ICommand UpdateRuleStatusCommand { get; }

        public ICommand AddRuleCommand { get; }

        public ICommand BackCommand { get; }

        /// <summary>
        /// Null until the first rule reaches the private Bind.
        /// </summary>
        public string RuleId => _rule?.Id;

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

        public string IpAddress
        {
            get => GetProperty<string>();
            set
            {
                // Title is built from IpAddress, so Title is notified only when SetProperty
                // reports a change.
                if (SetProperty(value))
                {
                    RaisePropertyChanged(nameof(Title));
                }
            }
        }

        public string Ports
        {
            get => GetProperty<string>();
            set => SetProperty(value);
        }

        public string Title => Translation
            .TranslateFormat("FirewallIpRuleDetailsTitle", IpAddress);

        #endregion
        #region Public methods

        /// <summary>
        /// The mode is stored before the id is pushed because the pipeline's call to the private
        /// Bind reads _mode.
        /// </summary>
        public void Bind(string ruleId, DetailsMode mode)
        {
            _mode = mode;
            _ruleId.OnNext(ruleId);
        }

        #endregion
        #region Protected methods

        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();

            // Title and other texts come from the translator, so every binding is refreshed after
            // a language change.
            RaiseAllPropertiesChanged();
        }

        #endregion

        private void Bind(IpRule rule)
        {
            // Falls back to the previous details, kept only if their Id matches. If the lookup for
            // rule B has no value and _ruleDetails belongs to A, ruleDetails is empty and Ports
            // becomes empty.
            var ruleDetails = _firewallModel
                .GetIpRuleDetails(rule.Id)
                .ValueOrMaybe(_ruleDetails)
                .Where(details => details.Id == rule.Id);

            _rule = rule;
            _ruleDetails = ruleDetails.ValueOrDefault();

            var isBlockedAutomatically = rule.RuleAction == RuleAction.Auto;

            // Prefers the rule's own address, then the address from the details, then an empty
            // string, so Title never formats a null.
            IpAddress = !string.IsNullOrEmpty(rule.IpAddress)
                ? rule.IpAddress
                : _ruleDetails?.IpAddress ?? string.Empty;
            RuleActionState = new RuleActionState(rule.RuleAction);
            IsBlockedOnce = isBlockedAutomatically;
            Ports = ruleDetails.Match(
                details => FormatPorts(details.ScannedPorts),
                () => string.Empty);

            // Runs only on the first matching update: for an Auto rule in ShowAddDialog mode it
            // executes the add command, and the mode reset stops repeats.
            if (isBlockedAutomatically &&
                _mode == DetailsMode.ShowAddDialog)
            {
                AddRuleCommand.Execute(this);
                _mode = DetailsMode.Default;
            }
        }

        private static string FormatPorts(IEnumerable<PortDetails> ports)
        {
            // Each port is prefixed with a newline and the leading one is trimmed. For ports 80
            // (TCP) and 53 (another type) the result is "80 (TCP: Flags: …)" and "53 (<type
            // name>)" on separate lines. An empty sequence gives an empty string.
            return ports
                .Aggregate(string.Empty,
                    (current, portDetails) =>
                        $"{current}{Environment.NewLine}{portDetails.PortNumber} ({PrintPortDetails(portDetails)})")
                .TrimStart('\r', '\n');
        }

        private static string PrintPortDetails(PortDetails portDetails)
        {
            // Only TCP ports show their flags; any other type prints its enum name.
            if (portDetails.PortType == PortType.PortTcp)
            {
                return $"TCP: Flags: {portDetails.PortFlags}";
            }

            return portDetails.PortType.ToString();
        }

        private void InitBreadCrumbNavigation()
        {
            // The last item is the current page, so it has no command and cannot be navigated to.
            BreadCrumbItems = new List<BreadCrumbItem>
            {
                new BreadCrumbItem
                {
                    CanNavigateTo = true,
                    LocId = "MainMenuSecurity",
                    NavigationCommand = new DelegateCommand(() =>
                        _navigationService.NavigateTo<SecurityTilesViewModel>())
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
                    LocId = "FirewallIpRulesTitle",
                    NavigationCommand = new DelegateCommand(_proxyViewModel.ShowIpRulesListPage)
                },
                new BreadCrumbItem
                {
                    CanNavigateTo = false,
                    LocId = "FirewallIpRuleDetailsBreadcrumb"
                }
            };
        }
    }
}
