/*
 * Base for the driver updater pages, such as the error page: its constructor hands the shared
 * services to PerformanceViewModelBase, keeps the performance host as ProxyViewModel and builds a
 * fixed two-level breadcrumb trail.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance;
using System.ComponentModel.Composition;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.DriverUpdater.ViewModels
{
    /// <summary>
    /// Shared base for the driver updater pages: breadcrumbs and a link back to the performance
    /// host.
    /// </summary>
    public class DriverUpdaterViewModelBase : PerformanceViewModelBase
    {
        /// <summary>
        /// Protected, so only derived pages create it; translationManager is cast explicitly to
        /// ITranslator, so an instance lacking that interface throws InvalidCastException here.
        /// </summary>
        protected DriverUpdaterViewModelBase(
            ITelemetryServiceClient telemetryService,
            ITranslationManager translationManager,
            IPerformanceViewModel performanceViewModel,
            IViewResolver viewResolver,
            IProduct product) : base(telemetryService, (ITranslator)translationManager, viewResolver, product)
        {
            ProxyViewModel = performanceViewModel;

            // List order is the trail order: the performance crumb leads to the PerformanceTiles
            // view, and the driver updater title crumb has no ViewKey and is never clickable.
            BreadCrumbs = new List<BreadCrumbItem>
            {
                new BreadCrumbItem(null)
                {
                    // With the PulsatingLines menu style the performance crumb cannot be clicked.
                    CanNavigateTo = Product.MainMenuStyle != MainMenuStyle.PulsatingLines,
                    LocId = "MainMenuPerformance",
                    ViewKey = "PerformanceTiles"
                },
                new BreadCrumbItem(null)
                {
                    CanNavigateTo = false,
                    LocId = "PerformanceDriverUpdaterTileTitle"
                }
            };
        }

        public List<BreadCrumbItem> BreadCrumbs { get; set; }
        /// <summary>
        /// Typed as object, so callers must cast it back to use the performance host.
        /// </summary>
        public object ProxyViewModel { get; set; }
    }
}
