/*
 * Hosts the firewall pages under the security section, deciding which child page is active and how
 * page changes are animated. Each Show method resolves a child view model through
 * GetChildViewModel, optionally binds it to an app path or rule id, and usually makes it the
 * active page. The status page depends on whether the firewall is an integrated SDK and whether
 * the license has the advanced firewall feature. License update events re-check that choice while
 * an SDK status page is open.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Firewall.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reactive.Linq;
    using Dalrotia.Spotlight.Common.Interface;
    using Dalrotia.Spotlight.Common.Interface.Licensing;
    using Dalrotia.Spotlight.Common.Interface.Services;
    using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
    using Dalrotia.Spotlight.Common.Utils.Features;
    using Dalrotia.Spotlight.Core.Ui.Animations;
    using DryIocAttributes;
    using Prism.Commands;
    using Services;
    using UI.Common.EventArgs;
    using UI.Common.Extensions;
    using UI.Common.Interfaces;
    using UI.Common.MainMenu;
    using UI.Common.Navigation;
    using UI.Common.ViewModels;
    using UI.ViewModels.Helper;
    using UI.ViewModels.ViewModels.Pages;
    using UI.ViewModels.ViewModels.Pages.Security;
    using ViewModels.ModalDialog;

    [ExportEx]
    [ExportEx(typeof(IFirewallProxyViewModel))]
    [NavigationAttribute(typeof(SecurityViewModel))]
    internal class FirewallProxyViewModel : IntegratedToolProxyViewModel<ISecurityViewModel>, IFirewallProxyViewModel
    {
        private readonly IFirewallInfo _firewallInfo;
        private readonly ILicenseFeatureProvider _licenseFeatures;

        /// <summary>
        /// Position in this list sets the slide direction, so the order matters. Names are trimmed
        /// the same way as in ToKnownViewName so the two can be compared. The empty entry at index
        /// 0 stands for any view not in the list.
        /// </summary>
        private readonly List<string> _views = new[]
        {
            string.Empty,
            nameof(FirewallStatusViewModel),
            nameof(FirewallSdkStatusViewModel),
            nameof(FirewallFreeSdkStatusViewModel),
            nameof(FirewallAppRulesViewModel),
            nameof(FirewallAppRuleDetailsViewModel),
            nameof(FirewallIpRulesViewModel),
            nameof(FirewallIpRuleDetailsViewModel)
        }.Select(TrimViewName).ToList();

        public FirewallProxyViewModel(
            IFirewallInfo firewallInfo,
            ILicenseFeatureProvider licenseFeatures,
            ITelemetryServiceClient telemetryService,
            ITranslator translator,
            IViewResolver viewResolver,
            IMainMenuModel mainMenuModel,
            IProduct product,
            ISecurityViewModel securityViewModel)
            : base(telemetryService, translator, viewResolver, mainMenuModel, product, securityViewModel)
        {
            _firewallInfo = firewallInfo;
            _licenseFeatures = licenseFeatures;

            // Registered for disposal with this view model. Each Updated event from the license
            // provider calls UpdateStatusView.
            RegisterDisposable(
                Observable.FromEventPattern(_licenseFeatures, nameof(_licenseFeatures.Updated))
                    .Subscribe(_ => UpdateStatusView())
            );
        }

        /// <summary>
        /// Evaluated on every read, so it follows the current license state and not the state at
        /// construction.
        /// </summary>
        public override Type DefaultViewModel => GetStatusViewModelType();

        private bool IsPro => _licenseFeatures.HasFeature(LicenseFeature.FirewallAdvanced);

        public void ShowStatusPage()
        {
            var viewModel = GetStatusViewModel();
            SetActivePage(viewModel);
        }

        public void ShowRulesListPage()
        {
            var viewModel = GetChildViewModel<FirewallAppRulesViewModel>();
            SetActivePage(viewModel);
        }

        public void ShowRuleDetails(string appPath)
        {
            var viewModel = GetChildViewModel<IFirewallAppRuleDetailsViewModel>();
            viewModel.Bind(appPath, DetailsMode.Default);
            SetActivePage(viewModel);
        }

        public void ShowIpRulesListPage()
        {
            var viewModel = GetChildViewModel<FirewallIpRulesViewModel>();
            SetActivePage(viewModel);
        }

        public void ShowIpRuleDetails(string ruleId)
        {
            var viewModel = GetChildViewModel<IFirewallIpRuleDetailsViewModel>();
            viewModel.Bind(ruleId, DetailsMode.Default);
            SetActivePage(viewModel);
        }

        /// <summary>
        /// Only binds in add-dialog mode and leaves the active page unchanged, unlike
        /// ShowRuleDetails.
        /// </summary>
        public void ShowAddRuleDialog(string appPath)
        {
            var viewModel = GetChildViewModel<IFirewallAppRuleDetailsViewModel>();
            viewModel.Bind(appPath, DetailsMode.ShowAddDialog);
        }

        public void ShowAddIpRuleDialog(string ruleId)
        {
            var viewModel = GetChildViewModel<IFirewallIpRuleDetailsViewModel>();
            viewModel.Bind(ruleId, DetailsMode.ShowAddDialog);
        }

        protected override void GetAnimationProperties(object newView, out Direction direction, out AnimationType animation)
        {
            // ActivePage is still the outgoing page here, since the new view is passed in
            // separately.
            var oldViewName = ToKnownViewName(ActivePage);
            var newViewName = ToKnownViewName(newView);
            animation = AnimationType.Slide;
            // For example, going from FirewallAppRules (index 4) to FirewallAppRuleDetails (index
            // 5) gives 4 <= 5, so Right. Going back gives Left. Equal indexes, including two
            // unknown views, slide Right.
            direction = _views.IndexOf(oldViewName) <= _views.IndexOf(newViewName) ? Direction.Right : Direction.Left;
        }

        /// <summary>
        /// Virtual so a derived class can replace how child view models are resolved.
        /// </summary>
        protected virtual T GetChildViewModel<T>()
            where T : class, IViewModelEvents => GetViewModel<T>();

        private IViewModelEvents GetStatusViewModel()
        {
            // Not an integrated SDK gives FirewallStatus. An SDK without FirewallAdvanced gives
            // FirewallFreeSdkStatus, and one with it gives FirewallSdkStatus. This must stay in
            // step with GetStatusViewModelType.
            return !_firewallInfo.IsIntegratedSdk
                ? GetChildViewModel<FirewallStatusViewModel>()
                : !IsPro
                    ? GetChildViewModel<FirewallFreeSdkStatusViewModel>()
                    : GetChildViewModel<FirewallSdkStatusViewModel>();
        }

        private Type GetStatusViewModelType()
        {
            return !_firewallInfo.IsIntegratedSdk
                ? typeof(FirewallStatusViewModel)
                : !IsPro
                    ? typeof(FirewallFreeSdkStatusViewModel)
                    : typeof(FirewallSdkStatusViewModel);
        }

        private void UpdateStatusView()
        {
            if (!_firewallInfo.IsIntegratedSdk)
            {
                return;
            }

            var currentType = ActivePage?.GetType();
            if (currentType == null)
            {
                return;
            }

            // Only the two SDK status pages are swapped, so a license change never pulls the user
            // away from a rules or details page.
            if (!new[] { typeof(FirewallSdkStatusViewModel), typeof(FirewallFreeSdkStatusViewModel) }.Contains(currentType))
            {
                return;
            }

            // For example, when the free SDK page is open and the license gains FirewallAdvanced,
            // DefaultViewModel becomes FirewallSdkStatusViewModel and the page is replaced.
            if (currentType != DefaultViewModel)
            {
                ShowStatusPage();
            }
        }

        private string ToKnownViewName(object view)
        {
            // A null view gives an empty name, which maps to index 0 in _views.
            var viewName = TrimViewName(view?.GetType().Name ?? string.Empty);
            return !_views.Contains(viewName) ? string.Empty : viewName;
        }

        /// <summary>
        /// Removes every occurrence of "ViewModel" and then of "View". For example,
        /// "FirewallIpRuleDetailsViewModel" becomes "FirewallIpRuleDetails". A null name stays
        /// null.
        /// </summary>
        private static string TrimViewName(string name) => name?.Replace("ViewModel", string.Empty).Replace("View", string.Empty);
    }
}
