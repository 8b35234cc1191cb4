/*
 * Registers the banner message provider, converter, alert API handler, BannerViewModel and
 * BannerView as container singletons. On initialization it resolves INcpFeature, and only if that
 * reports enabled does it attach BannerView to the region named DashboardBannerRegion. Prism calls
 * RegisterTypes before OnInitialized, so these registrations exist when the resolves run.
 */
using System;
using Dalrotia.Spotlight.Common.Utils.Ncp;
using Dalrotia.Spotlight.Core.Ui.Modularity;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Banner;
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Banner.AlertHandler;
using Prism.Ioc;
using Prism.Regions;

namespace Dalrotia.Spotlight.UI.Plugin.Dashboard
{
    internal class DashboardModule : ModuleBase
    {
        private readonly IRegionManager _regionManager;

        public DashboardModule(IRegionManager regionManager)
        {
            _regionManager = regionManager;
        }

        /// <summary>
        /// Relative pack URI of this assembly's UiResources.xaml, returned to ModuleBase.
        /// </summary>
        protected override Uri ResourcesPath => new Uri("/UI.Plugin.Dashboard;component/UiResources.xaml", UriKind.Relative);

        public override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            containerRegistry.RegisterSingleton<IBannerMessageProvider, BannerMessageProvider>();
            containerRegistry.RegisterSingleton<IBannerMessageConverter, BannerMessageConverter>();
            containerRegistry.RegisterSingleton<INcpAlertApiHandler, NcpAlertApiHandler>();
            containerRegistry.RegisterSingleton<BannerViewModel>();
            containerRegistry.RegisterSingleton<BannerView>();
        }

        public override void OnInitialized(IContainerProvider containerProvider)
        {
            base.OnInitialized(containerProvider);

            // The flag is read once, at module initialization; if it is off, the region gets no
            // banner view from this module.
            var performanceFeature = containerProvider.Resolve<INcpFeature>();
            if (performanceFeature.IsEnabled())
            {
                _regionManager.RegisterViewWithRegion("DashboardBannerRegion", typeof(BannerView));
            }
        }
    }
}
