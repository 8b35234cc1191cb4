/*
 * Shows the result page of a shredding run. At construction the view model subscribes to
 * FileShredderResultMessage, and each message replaces Items with one entry per deleted path and
 * one per remaining path, and updates the deleted count that SubtitleText shows. The OK command
 * sends the shared FileShredderViewModel back to the selection page. Showing the view sets the
 * main menu state to the shredder entry. The breadcrumbs are built once in the constructor from
 * the parent of the shared FileShredderViewModel.
 */
using System.ComponentModel.Composition;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Support;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using Dalrotia.Spotlight.UI.Plugin.PrivacyPal.Messaging;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Privacy;
using Dalrotia.Spotlight.UI.Common.MainMenu;
using Dalrotia.Spotlight.UI.Common.Messaging;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.ViewModels.FileShredder
{
    [ExportEx]
    public class FileShredderDoneViewModel : PrivacyViewModelBase
    {
        private readonly FileShredderViewModel _fileShredderViewModel;
        private readonly IMainMenuModel _mainMenuModel;
        private readonly IShredderItemFactory _shredderItemFactory;

        /// <summary>
        /// Number of deleted entries in the last result message. Only the deleted list is counted,
        /// not the remaining one, and SubtitleText reads this value.
        /// </summary>
        private int _shreddedCount;

        public List<BreadCrumbItem> BreadCrumbItems { get; private set; }

        public object BreadCrumbProxyViewModel { get; private set; }

        public ObservableCollection<ShredderItem> Items { get; }

        /// <summary>
        /// Fills the translated template with the deleted count; for example, a message with 3
        /// deleted and 2 remaining paths fills it with 3.
        /// </summary>
        public string SubtitleText =>
            string.Format( Translation.Translate( "FileShredderDoneItemsDeleted" ), _shreddedCount );

        public FileShredderDoneViewModel( ITelemetryServiceClient telemetryService, ITranslationManager translationManager,
            FileShredderViewModel fileShredderViewModel, IMainMenuModel mainMenuModel, IProduct product,
            IShredderItemFactory shredderItemFactory ) : base( telemetryService, translationManager, product )
        {
            _fileShredderViewModel = fileShredderViewModel;
            _mainMenuModel = mainMenuModel;
            _shredderItemFactory = shredderItemFactory;
            Items = new ObservableCollection<ShredderItem>();
            // SubtitleText depends on a translation, so its name is added to the base class's
            // LanguageDependentProperties list.
            LanguageDependentProperties.Add( nameof( SubtitleText ) );
            InitBreadCrumbNavigation();
            // Registration happens at construction rather than on showing, so a result message
            // sent before this page becomes visible still fills Items.
            Messenger.Default.Register<FileShredderResultMessage>( this, OnFileShredderResultMessage );
        }

        public ICommand OkCommand
        {
            get
            {
                // The action logs the click to telemetry and then returns to the selection page;
                // the null-conditional skips the navigation when no FileShredderViewModel was
                // injected.
                return GetCommand( nameof( OkCommand ), () =>
                {
                    TelemetryService.ButtonClick( new TelemetryButtonClickArgs {ButtonName = "privacy_shredder_done_ok"} );
                    _fileShredderViewModel?.SetActivePage<FileShredderSelectionViewModel>();
                } );
            }
        }

        public override void OnShowView( object previousViewModel )
        {
            // The menu state is set before the base OnShowView runs.
            _mainMenuModel.SetMenuState( MenuState.PRIVACY_SHREDDER );
            base.OnShowView( previousViewModel );
        }

        private void InitBreadCrumbNavigation()
        {
            BreadCrumbProxyViewModel = _fileShredderViewModel?.ParentViewModel;
            BreadCrumbItems = new List<BreadCrumbItem>
            {
                new BreadCrumbItem
                {
                    // The Privacy crumb is clickable unless the product uses the PROTECT menu
                    // style, and it targets the parent's default view key. The second crumb, the
                    // shredder title, is never clickable.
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

        private void OnFileShredderResultMessage( FileShredderResultMessage msg )
        {
            // The message handler may run off the UI thread, so the ObservableCollection and the
            // property change are updated through the dispatcher.
            UiThreadDispatcher.Invoke( () =>
            {
                // Clearing first makes each message replace the previous result instead of adding
                // to it.
                Items.Clear();
                _shreddedCount = msg.DeletedFilesAndFolders.Count;
                RaisePropertyChanged( "SubtitleText" );
                foreach( var deletedFilesAndFolder in msg.DeletedFilesAndFolders )
                {
                    // Deleted entries come first, each flagged true with DeletionError.NoError.
                    Items.Add( _shredderItemFactory.Create( deletedFilesAndFolder, true,
                        DeletionError.NoError ) );
                }

                foreach( var remainingFilesAndFolder in msg.RemainingFilesAndFolders )
                {
                    // Remaining entries follow, each flagged false and carrying the reason it was
                    // not deleted.
                    Items.Add( _shredderItemFactory.Create( remainingFilesAndFolder.Path, false,
                        remainingFilesAndFolder.Reason ) );
                }
            } );
        }
    }
}
