/*
 * Acts as the VPN section placed under the Privacy page, and picks its default page from the trade
 * compliance status of the VPN Connect feature: the embargo page when the embargo is forced, the
 * overview otherwise. The status is fetched lazily on first use, and each change it reports is
 * observed on the UI scheduler and re-runs SetDefaultActive. While the embargo is forced,
 * SetActivePage refuses every page except the embargo page. Dispose releases the status property
 * and its subscription only if they were created.
 */
using DryIocAttributes;
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Feature;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Core.Reactive;
using Dalrotia.Spotlight.Core.Ui.Animations;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.MainMenu;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Privacy;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels
{
    [ExportEx]
    [ExportEx(typeof(IVpnViewModel))]
    [Navigation(typeof(PrivacyViewModel))]
    public sealed class VpnViewModel : IntegratedToolProxyViewModel<IPrivacyViewModel>, IVpnViewModel
    {
        public VpnViewModel(
            IFeatureTradeComplianceStatusProvider featureCompliance,
            ITelemetryServiceClient telemetryService,
            ITranslator translator,
            IViewResolver viewResolver,
            IMainMenuModel mainMenuModel,
            IProduct product,
            IPrivacyViewModel privacyViewModel,
            [ImportEx("UiScheduler")] IScheduler uiScheduler) : base(telemetryService, translator, viewResolver, mainMenuModel, product, privacyViewModel)
        {
            // The Lazy postpones GetStatus and the subscription until Status is first read by
            // DefaultViewModel or SetActivePage, not at construction.
            _complianceStatus = new Lazy<(IReactiveProperty<TradeComplianceStatus> Result, IDisposable Subscription)>(() =>
            {
                var result = featureCompliance.GetStatus(VpnFeature.Connect);
                // Changes are moved to the UI scheduler because SetDefaultActive switches the
                // active page.
                var subscription = result.ObserveOn(uiScheduler)
                    .Subscribe(_ =>
                    {
                        SetDefaultActive();
                    });

                return (result, subscription);
            });
        }

        /// <summary>
        /// Only EmbargoForced picks the embargo page; any other status, including other
        /// non-compliant states, shows the overview.
        /// </summary>
        public override Type DefaultViewModel 
            => Status.Value != TradeComplianceStatus.EmbargoForced ? typeof(VpnOverviewViewModel) :
                typeof(VpnEmbargoPageViewModel);

        private IReactiveProperty<TradeComplianceStatus> Status => _complianceStatus.Value.Result;

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // IsValueCreated avoids creating the status and subscription only to dispose them at
            // once.
            if (disposing && _complianceStatus.IsValueCreated)
            {
                var (result, subscription) = _complianceStatus.Value;

                result.Dispose();
                subscription.Dispose();
            }
        }

        protected override void GetAnimationProperties(object newView, out Direction direction, out AnimationType animation)
        {
            direction = Direction.RightToLeft;
            animation = AnimationType.Pop; 
        }

        protected override void SetActivePage(IViewModelEvents newPage)
        {
            var isEmbargoForced = Status.Value == TradeComplianceStatus.EmbargoForced;
            var isEmbargoPage = newPage is VpnEmbargoPageViewModel;
            // For example, with EmbargoForced set, a request for the overview page is silently
            // dropped, while the embargo page goes through.
            if (isEmbargoForced && !isEmbargoPage) return;

            base.SetActivePage(newPage);
        }

        /// <summary>
        /// These explicit implementations expose the base class's ParentViewModel and
        /// ParentDefaultViewKey through IVpnViewModel.
        /// </summary>
        IPrivacyViewModel IVpnViewModel.ParentViewModel => base.ParentViewModel;
        string IVpnViewModel.ParentDefaultViewKey => base.ParentDefaultViewKey;

        private readonly Lazy<(IReactiveProperty<TradeComplianceStatus> Result, IDisposable Subscription)> _complianceStatus;
    }
}
