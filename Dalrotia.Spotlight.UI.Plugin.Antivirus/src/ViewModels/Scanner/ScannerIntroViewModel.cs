/*
 * Page view model for the antivirus scanner intro. It builds a two-level breadcrumb from the
 * scanner proxy's parent, creates its own status banner from the injected scan services, exposes
 * the injected scan options and offers a back command to the security tiles page. The ExportEx
 * attribute marks it for registration with the DryIoc container.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.Shared;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;
using Dalrotia.Spotlight.UI.Resources;
using DryIocAttributes;
using Prism.Commands;
using System.Collections.Generic;
using System.Windows.Input;
using Dalrotia.Spotlight.UI.ViewModels.Helper;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scanner
{
    [ExportEx]
    public class ScannerIntroViewModel : SecurityViewModelBase, IScannerIntroViewModel
    {
        private readonly IScannerProxyViewModel _scannerProxyViewModel;

        public ScannerIntroViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslationManager translationManager,
            IScannerProxyViewModel scannerProxyViewModel,
            IProduct product,
            INavigationService navigationService,
            IScanQueue scanQueue,
            IScanInformation scanInformation,
            ScanOptionsViewModel scanOptionsViewModel,
            IMessageBox messageBox)
            : base(telemetryService, translationManager, product)
        {
            _scannerProxyViewModel = scannerProxyViewModel;

            // Must follow the assignment above, since the breadcrumb reads _scannerProxyViewModel.
            InitBreadCrumbNavigation();
            // The banner is constructed here rather than injected, and it shares this page's
            // proxy, translation, telemetry and message box instances.
            StatusBar = new ScannerIntroStatusBar(scanQueue, scanInformation, _scannerProxyViewModel, translationManager, telemetryService, messageBox);
            ScanOptionsViewModel = scanOptionsViewModel;

            BackCommand = new DelegateCommand(
                execute: () =>
                {
                    navigationService.NavigateTo<SecurityTilesViewModel>();
                });
        }

        public List<BreadCrumbItem> BreadCrumbItems { get; private set; }

        public object BreadCrumbProxyViewModel { get; private set; }

        public static char Icon => 'P';

        public ScannerIntroStatusBar StatusBar { get; }

        public ScanOptionsViewModel ScanOptionsViewModel { get; }

        public ICommand BackCommand { get; }
           
        private void InitBreadCrumbNavigation()
        {
            // The cast throws if the proxy is a different IScannerProxyViewModel implementation. A
            // null proxy passes through, and the ?. operators then leave the parent view model and
            // the view key null.
            var scannerProxy = (ScannerProxyViewModel)_scannerProxyViewModel;

            BreadCrumbProxyViewModel = scannerProxy?.ParentViewModel;

            BreadCrumbItems = new List<BreadCrumbItem>()
            {
                new BreadCrumbItem
                {
                    // The security crumb is navigable unless the product uses the MonoProduct main
                    // menu style. The second crumb marks the current page and never navigates.
                    CanNavigateTo = Product.MainMenuStyle != Spotlight.Common.ProductLabel.Interfaces.Menu.MainMenuStyle.MonoProduct,
                    LocId = "MainMenuSecurity",
                    ViewKey = scannerProxy?.ParentDefaultViewKey
                },
                new BreadCrumbItem
                {
                    CanNavigateTo = false,
                    LocId = "SecurityAntivirusScanTileTitle"
                }
            };
        }
    }
}
