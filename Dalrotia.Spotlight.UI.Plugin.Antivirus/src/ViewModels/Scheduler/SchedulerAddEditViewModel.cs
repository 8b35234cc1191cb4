/*
 * Backs a page for creating or editing one scheduled antivirus scan entry. A caller picks the mode
 * with InitAddScan or InitEditJob, which set EditScan, attach the entry and retitle the last
 * breadcrumb. Every property change on the attached entry copies its IsConfigured flag into
 * IsSaveAvailable, which enables or disables the save command. Saving commits the entry to the
 * SchedulerStore and then, like Cancel, detaches it and asks the scanner proxy to show the page
 * matching PreviousView. Folder picking and removal rewrite the entry's Locations array in place.
 */
using System.Linq;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.UI.Common;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scanner;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;
using DryIocAttributes;
using Dalrotia.Spotlight.UI.Resources;
using Prism.Commands;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.UI.Common.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scheduler
{
    [ExportEx]
    public class SchedulerAddEditViewModel : SecurityViewModelBase
    {
        private readonly IFolderBrowserDialogEx _folderBrowserDialog;
        private readonly SchedulerStore _store;
        private readonly ScannerProxyViewModel _scannerViewModel;
        private readonly IViewResolver _viewResolver;

        private bool _editScan;
        private bool _scanCanBeSaved;
        private SchedulerEntryViewModel _scan;

		public SchedulerAddEditViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslationManager translationManager,
            SchedulerStore store,
            IFolderBrowserDialogEx folderBrowserDialog, 
            ScannerProxyViewModel scannerViewModel,
            IViewResolver viewResolver,
            IProduct product) : base(telemetryService, translationManager, product)
        {
            _folderBrowserDialog = folderBrowserDialog;
            _store = store;
            _scannerViewModel = scannerViewModel;
            _viewResolver = viewResolver;

            // Listed as language dependent because its text comes from a translation lookup.
            LanguageDependentProperties.Add(nameof(SaveBtnTitle));

            ProxyViewModel = viewResolver.GetViewModelByView("Security");

            // The first crumb is navigable only when the main menu style is not Ultron; the last
            // one is never navigable, and both Init methods replace its LocId.
            BreadCrumbs = new List<BreadCrumbItem>
            {
                new BreadCrumbItem{CanNavigateTo = Product.MainMenuStyle != MainMenuStyle.Ultron, LocId = "MainMenuSecurity", ViewKey = "SecurityTiles"},
                new BreadCrumbItem{CanNavigateTo = true, LocId = "SecurityAntivirusScanTileTitle", ViewKey = "ScannerIntro", ProxyVm = _scannerViewModel},
                new BreadCrumbItem{CanNavigateTo = true, LocId = "AvSchedulerManageScansBreadCrumb", ViewKey = "SchedulerList", ProxyVm = _scannerViewModel},
                new BreadCrumbItem{CanNavigateTo = false, LocId = "AvSchedulerAddScanTitle"}
            };

            // ObservesCanExecute makes Prism re-query CanExecute whenever IsSaveAvailable raises
            // PropertyChanged, so the button follows that property.
            SaveButtonCommand = new DelegateCommand(Save).ObservesCanExecute(() => IsSaveAvailable);
            RemoveItemCommand = new DelegateCommand<string>(RemoveLocation);
            CancelCommand = new DelegateCommand(GoBack);
            SelectFoldersCommand = new DelegateCommand(InitFolderBrowserDialog);
        }

        public List<BreadCrumbItem> BreadCrumbs { get; }

        public bool EditScan
        {
            get => _editScan;
            set
            {
                SetProperty(ref _editScan, value);
                // SaveBtnTitle is computed from EditScan, so its change is raised by hand.
                RaisePropertyChanged(nameof(SaveBtnTitle));
            }
        }

        /// <summary>
        /// A null Locations makes the lifted comparison false, so no folders is reported.
        /// </summary>
        public bool HasFolders => Scan.Locations?.Length > 0;

        public object ProxyViewModel { get; }

        public ViewModel PreviousView { get; set; }

        public DelegateCommand SaveButtonCommand { get; }
        
        public DelegateCommand<string> RemoveItemCommand { get; }
        
        public DelegateCommand CancelCommand { get; }

        public DelegateCommand SelectFoldersCommand { get; }

        public bool IsSaveAvailable
        {
            get => _scanCanBeSaved;
            set => SetProperty(ref _scanCanBeSaved, value);
        }

        public string SaveBtnTitle => Translation.Translate(EditScan ? "AvSchedulerAddEditSave" : "AvSchedulerAddEditCreate");
        
        public SchedulerEntryViewModel Scan
        {
            get => _scan;
            set
            {
                // Unhook the old entry first so it can no longer drive IsSaveAvailable after being
                // replaced; GoBack relies on this when it sets Scan to null.
                if (_scan != null)
                {
                    _scan.PropertyChanged -= OnScanPropertiesChanged;
                }

                SetProperty(ref _scan, value);
                
                if (_scan != null)
                {
                    _scan.PropertyChanged += OnScanPropertiesChanged;
                }
            }
        }

        public void InitEditJob(SchedulerEntryViewModel entry)
        {
            EditScan = true;
            Scan = entry;
            BreadCrumbs.Last().LocId = "AvSchedulerAddEditScan";
        }

        public void InitAddScan(SchedulerEntryViewModel entry)
        {
            EditScan = false;
            Scan = entry;
            BreadCrumbs.Last().LocId = "AvSchedulerAddTitle";
        }
        
        public override void OnShowView(object previousViewModel)
        {
            base.OnShowView(previousViewModel);
            // Save starts disabled on every showing and only turns on after the entry raises a
            // property change.
            IsSaveAvailable = false;
        }
        
        private void RemoveLocation(string location)
        {
            // Every entry equal to the location is dropped, so ["A","B","A"] minus "A" gives
            // ["B"]; a null array stays null.
            Scan.Locations = Scan.Locations?.Where(l => l != location).ToArray();
        }

        private void Save()
        {
            if (EditScan)
            {
                _store.CommitEdit(Scan);
            }
            else
            {
                // CommitAdd's return value is stored on the entry as its task id.
                Scan.TaskId = _store.CommitAdd(Scan);
            }
            
            GoBack();
        }

        private void GoBack()
        {
            Scan = null;
            // PreviousView must be set before this runs, because its runtime type selects the view
            // key to return to.
            _scannerViewModel?.SetActivePage(_viewResolver.GetViewKey(PreviousView.GetType()));
        }

        private void InitFolderBrowserDialog()
        {
            // Multi-select is set on each call because the dialog instance is shared for the view
            // model's lifetime.
            _folderBrowserDialog.MultiSelect = true;

            if (_folderBrowserDialog.ShowDialog())
            {
                if (Scan.Locations == null || Scan.Locations.Length == 0)
                {
                    // An empty or null list takes the picked paths as they are, with no
                    // deduplication.
                    Scan.Locations = _folderBrowserDialog.FolderPaths;
                }
                else
                {
                    // Union keeps existing order, appends new paths and drops repeats, so
                    // ["A","B"] with ["B","C"] gives ["A","B","C"].
                    Scan.Locations = Scan.Locations.Union(_folderBrowserDialog.FolderPaths).ToArray();
                }
            }
        }
        
        private void OnScanPropertiesChanged(object s, System.EventArgs e)
        {
            // Any property change re-reads the whole entry's IsConfigured flag rather than
            // checking which property changed.
            IsSaveAvailable = Scan.IsConfigured;
        }
    }
}
