/*
 * Backs the introduction page of the file shredder. Next moves the shared FileShredderViewModel to
 * the selection page, and Back leaves the shredder for the privacy tiles page through the
 * navigation service; both log a telemetry button click first. The breadcrumb trail is built once
 * in the constructor from the shared view model's parent, with the same two crumbs as the progress
 * and done pages.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Support;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Privacy;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.ViewModels.FileShredder
{
    [ExportEx]
    public class FileShredderIntroViewModel : PrivacyViewModelBase
    {
        /// <summary>
        /// Shared view model that switches between the shredder pages; each use here is
        /// null-conditional.
        /// </summary>
        private readonly FileShredderViewModel _fileShredderViewModel;
        private readonly INavigationService _navigationService;

        public List<BreadCrumbItem> BreadCrumbItems { get; private set; }

        public object BreadCrumbProxyViewModel { get; private set; }

        public FileShredderIntroViewModel( ITelemetryServiceClient telemetryService, ITranslationManager translationManager,
            FileShredderViewModel fileShredderViewModel, INavigationService navigationService, IProduct product )
            : base( telemetryService, translationManager, product )
        {
            _fileShredderViewModel = fileShredderViewModel;
            _navigationService = navigationService;
            InitBreadCrumbNavigation();
        }

        public ICommand NextCommand
        {
            get
            {
                return GetCommand( nameof( NextCommand ), () =>
                {
                    // Telemetry is sent before navigation, so the click is logged even when no
                    // FileShredderViewModel is present.
                    TelemetryService.ButtonClick( new TelemetryButtonClickArgs {ButtonName = "privacy_shredder_intro_next"} );
                    _fileShredderViewModel?.SetActivePage<FileShredderSelectionViewModel>();
                } );
            }
        }

        public ICommand BackCommand
        {
            get
            {
                return GetCommand( nameof( BackCommand ), () =>
                {
                    TelemetryService.ButtonClick( new TelemetryButtonClickArgs {ButtonName = "privacy_shredder_intro_back"} );
                    // Back goes through the navigation service rather than the shredder's own page
                    // switch, because it leaves the shredder entirely.
                    _navigationService.NavigateTo<PrivacyTilesViewModel>();
                } );
            }
        }

        private void InitBreadCrumbNavigation()
        {
            // Set to the parent of the shredder view model, or to null when that view model is
            // absent.
            BreadCrumbProxyViewModel = _fileShredderViewModel?.ParentViewModel;
            BreadCrumbItems = new List<BreadCrumbItem>
            {
                new BreadCrumbItem
                {
                    // The Privacy crumb is clickable except under the PROTECT menu style and
                    // targets the parent's default view key. The title crumb below is never
                    // clickable.
                    CanNavigateTo = Product.MainMenuStyle != MainMenuStyle.PROTECT,
                    LocId = "MainMenuPrivacy",
                    ViewKey = _fileShredderViewModel?.ParentDefaultViewKey
                },
                new BreadCrumbItem
                {
                    CanNavigateTo = false,
                    LocId = "FileShredderIntroTitle"
                }
            };
        }
    }
}
