/*
 * Drives the progress page of the file shredder and passes on its results. A showing while no run
 * is active sets progress to 1 and subscribes to the shred service's progress and finished events;
 * the _isRunning flag keeps repeated showings from subscribing twice. Each progress event is
 * clamped to 1..100 and written on the UI thread, and every Progress change is also broadcast as a
 * TileProgressMessage addressed by the parent view's key. When the run finishes, the handlers are
 * detached, the page switches to the done view, and the result is sent as a
 * FileShredderResultMessage and recorded in telemetry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Interface.Support;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Services;
using Dalrotia.Spotlight.UI.Plugin.PrivacyPal.Messaging;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Privacy;
using Dalrotia.Spotlight.UI.Common.Messaging;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.ViewModels.FileShredder
{
    [ExportEx]
    public class FileShredderProgressViewModel : PrivacyViewModelBase
    {
        private readonly IFileShredderServiceClient _fileShredderService;
        private readonly FileShredderViewModel _fileShredderViewModel;
        private readonly IViewResolver _viewResolver;

        /// <summary>
        /// True from the showing that subscribes until the finished event arrives; it prevents
        /// double subscription to the service events.
        /// </summary>
        private bool _isRunning;
        private int _progress;

        public object BreadCrumbProxyViewModel { get; private set; }

        public List<BreadCrumbItem> BreadCrumbItems { get; private set; }

        public FileShredderProgressViewModel( IFileShredderServiceClient fileShredderService, ITelemetryServiceClient telemetryService,
            ITranslationManager translationManager, FileShredderViewModel fileShredderViewModel, IViewResolver viewResolver,
            IProduct product ) : base( telemetryService, translationManager, product )
        {
            _fileShredderService = fileShredderService;
            _fileShredderViewModel = fileShredderViewModel;
            _viewResolver = viewResolver;
            InitBreadCrumbNavigation();
        }

        /// <summary>
        /// Holds a percentage. The setter broadcasts it as a fraction with Cancelled false; for
        /// example, 37 is sent as 0.37.
        /// </summary>
        public int Progress
        {
            get { return _progress; }
            set
            {
                _progress = value;
                Messenger.Default.Send( new TileProgressMessage
                {
                    Progress = (double)_progress / 100,
                    Cancelled = false,
                    ProxyViewKey = _viewResolver.GetViewKey( _fileShredderViewModel.ParentViewModel.GetType() )
                } );
                RaisePropertyChanged();
            }
        }

        public override void OnShowView( object previousViewModel )
        {
            if( _isRunning == false )
            {
                _isRunning = true;
                // Progress starts at 1, the same floor that the progress handler clamps to.
                Progress = 1;
                // The handlers are attached once per run here and detached in the finished
                // handler.
                _fileShredderService.ShredProgress += FileShredderServiceOnProgress;
                _fileShredderService.ShredFinished += FileShredderServiceOnFinished;
            }

            base.OnShowView( previousViewModel );
        }

        private void InitBreadCrumbNavigation()
        {
            BreadCrumbProxyViewModel = _fileShredderViewModel?.ParentViewModel;
            BreadCrumbItems = new List<BreadCrumbItem>
            {
                new BreadCrumbItem
                {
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

        private void FileShredderServiceOnFinished( object sender, FileShredderFinishedEventArgs e )
        {
            // The flag is cleared and the handlers are detached first, so the next showing
            // subscribes again for a new run.
            _isRunning = false;
            _fileShredderService.ShredProgress -= FileShredderServiceOnProgress;
            _fileShredderService.ShredFinished -= FileShredderServiceOnFinished;
            // Progress is set to 100 and the page switches to the done view on the UI thread
            // before the result message below is sent. The done page's own registration then fills
            // its list.
            UiThreadDispatcher.Invoke( () =>
            {
                Progress = 100;
                _fileShredderViewModel?.SetActivePage<FileShredderDoneViewModel>();
            } );
            Messenger.Default.Send( new FileShredderResultMessage
            {
                DeletedFilesAndFolders = e.DeletedFilesAndFolders,
                RemainingFilesAndFolders = e.RemainingFilesAndFolders
            } );
            // Telemetry records only the deleted count and the name of the shredding method used.
            TelemetryService.FileShredderUse( new TelemetryFileShredderUseArgs
            {
                ItemsDeleted = e.DeletedFilesAndFolders.Count,
                ShredderAlgorithm = e.UsedShredderMethod.ToString()
            } );
        }

        private void FileShredderServiceOnProgress( object sender, FileShredderProgressEventArgs e )
        {
            // Converts the fraction to a percentage and clamps it: 0.456 gives 45 because the cast
            // truncates, 0.004 gives 0 and is raised to 1, and 1.2 gives 120 and is capped at 100.
            UiThreadDispatcher.Invoke( () => { Progress = Math.Max( 1, Math.Min( 100, (int)(e.Progress * 100) ) ); } );
        }
    }
}
