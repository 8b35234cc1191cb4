/*
 * Shared base for the software updater pages. It keeps the security view model as ProxyViewModel
 * and builds a fixed two-step breadcrumb trail. The first crumb names the security section and
 * leads to the SecurityTiles view; the second names the updater page itself and cannot be
 * navigated to. Telemetry, translator and product go to SecurityViewModelBase, while the security
 * view model is held only here.
 */
using System.Collections.Generic;

using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.ViewModels
{
    public class SoftwareUpdaterViewModelBase : SecurityViewModelBase
    {
        public List<BreadCrumbItem> BreadCrumbs { get; set; }

        public object ProxyViewModel { get; set; }

        protected SoftwareUpdaterViewModelBase(ITelemetryServiceClient telemetryService, ITranslator translator, ISecurityViewModel securityViewModel, IProduct product) : base(telemetryService, translator, product)
        {
            ProxyViewModel = securityViewModel;

            BreadCrumbs = new List<BreadCrumbItem>
                          {
                              new BreadCrumbItem(null)
                              {
                                  // The security crumb is clickable unless the product's main menu
                                  // uses the GroupedList style.
                                  CanNavigateTo = Product.MainMenuStyle != Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu.MainMenuStyle.GroupedList,
                                  LocId = "MainMenuSecurity",
                                  ViewKey = "SecurityTiles"
                              },
                              new BreadCrumbItem(null)
                              {
                                  CanNavigateTo = false,
                                  LocId = "SecuritySoftwareUpdaterTileTitle",
                              }
                          };
        }
    }
}
