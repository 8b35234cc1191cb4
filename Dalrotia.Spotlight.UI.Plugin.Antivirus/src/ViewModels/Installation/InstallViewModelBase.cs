/*
 * Base for the install pages that builds their breadcrumb once, in the constructor. The first item
 * links to the security tiles view, and the second is a never-clickable item titled with the
 * install antivirus tile text. The security view model is kept as the breadcrumb's proxy object.
 * Telemetry, translator and product go on to SecurityViewModelBase.
 */
using System.Collections.Generic;

using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;


namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Installation
{
    /// <summary>
    /// Common base for install pages: the breadcrumb points back to the security section and then
    /// to the install page itself.
    /// </summary>
    public abstract class InstallViewModelBase : SecurityViewModelBase
    {
        protected InstallViewModelBase(
            ITelemetryServiceClient telemetryService,
            ITranslator translator,
            IProduct product,
            ISecurityViewModel securityViewModel)
            : base(telemetryService, translator, product)
        {
            // Exposed only as object, so readers get the instance without its ISecurityViewModel
            // type.
            BreadCrumbProxyViewModel = securityViewModel;

            // Product comes from the base class, whose constructor has already run, so the menu
            // style check reads that value.
            BreadCrumbItems = new List<BreadCrumbItem>
                              {
                                  new BreadCrumbItem
                                  {
                                      // The security link is not clickable in the developer menu
                                      // style.
                                      CanNavigateTo = Product.MainMenuStyle != MainMenuStyle.Developer,
                                      LocId = "MainMenuSecurity",
                                      ViewKey = "SecurityTiles"
                                  },
                                  new BreadCrumbItem
                                  {
                                      CanNavigateTo = false,
                                      LocId = "SecurityInstallAntivirusTileTitle",
                                  }
                              };
        }

        /// <summary>
        /// Has only a getter, but the List itself can still be changed by callers.
        /// </summary>
        public List<BreadCrumbItem> BreadCrumbItems { get; }

        public object BreadCrumbProxyViewModel { get; }
    }
}
