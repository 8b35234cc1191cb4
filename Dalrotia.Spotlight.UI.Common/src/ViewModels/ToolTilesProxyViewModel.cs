using System;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Navigation;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Common.ViewModels
{
    /// <summary>
    /// Proxy whose start page depends on the product's main menu style.
    /// </summary>
    public abstract class ToolTilesProxyViewModel : ProxyViewModel, IToolTilesProxyViewModel
    {
        private readonly INavigationService _navigationService;
        private readonly IProduct _product;

        public abstract Type DefaultViewModel { get; }

        protected ToolTilesProxyViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslator translator,
            IViewResolver viewResolver,
            INavigationService navigationService,
            IProduct product
            ) : base(telemetryService, translator, viewResolver)
        {
            _navigationService = navigationService;
            _product = product;
        }

        public void SetDefaultActive()
        {
            // With the left slide-out menu the dashboard is shown instead of this proxy's default
            // page.
            if (_product.MainMenuStyle == MainMenuStyle.LeftSlideOut)
            {
                _navigationService.SetDashboardAsCurrentView();
            }
            else
            {
                SetActivePage(GetViewKey(DefaultViewModel));
            }
        }

        protected override void InitializeView()
        {
            // The default page is chosen only on the first show in the left-buttons style. Later
            // shows keep the page that was last active.
            if (_product.MainMenuStyle == MainMenuStyle.LeftButtons && ActivePage == null)
            {
                SetDefaultActive();
            }
        }
    }
}
