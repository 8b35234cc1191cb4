/*
 * Backs the page where the user picks files and folders to shred. The picks are kept in an
 * observable list of items, and their paths are sent to the shredder service once the user
 * confirms. The list is created fresh when the page is entered from the intro or done page. It is
 * dropped when leaving toward intro or progress, so its lifetime follows the page flow driven by
 * the parent shredder view model. A collection-changed handler keeps HasItems, and through it the
 * shred command's enabled state, in step with the list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using DryIoc;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Services;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Extensions;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Privacy;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.ViewModels.FileShredder
{
    [ExportEx]
    public class FileShredderSelectionViewModel : PrivacyViewModelBase
    {
        private readonly IOpenFileDialog _openFileDialog;
        private readonly IFolderBrowserDialog _folderBrowserDialog;
        private readonly IFileShredderServiceClient _fileShredderService;
        private readonly IShredderItemFactory _shredderItemFactory;
        private readonly FileShredderViewModel _fileShredderViewModel;
        private bool _hasItems;

        /// <summary>
        /// Enabled only while HasItems is true. Clicking asks for a yes/no confirmation and leaves
        /// the actual shred request to OnShredConfirm.
        /// </summary>
        public ICommand ShredCommand => GetCommand(
            "ShredCommand",
            () =>
            {
                TelemetryService.ButtonClick(new TelemetryButtonClickArgs
                {
                    ButtonName = "privacy_shredder_selection_shred"
                });
                Container.Resolve<IMessageBox>()
                    .Show(MessageBoxDialog.YesNo, Translation.Translate("FileShredderConfirmation"),
                        onClose: OnShredConfirm);
            },
            () => HasItems);

        private void OnShredConfirm(ModalDialogResultEventArgs args)
        {
            if (args.Result == ModalDialogResult.Yes)
            {
                // Every listed path goes in together with the current process session id and the
                // Delete method. If Items is null, FileNames stays null.
                var shredderArgs = new FileShredderArgs
                {
                    SessionId = Process.GetCurrentProcess().SessionId,
                    FileNames = Items?.Select(i => i.Path).ToList(),
                    DeletionMethod = ShredderMethod.Delete
                };
                // The paths were already copied into a list above, so the request does not depend
                // on Items once the page change begins and the list is dropped on leaving for
                // progress.
                _fileShredderViewModel?.SetActivePage<FileShredderProgressViewModel>();
                _fileShredderService.Shred(shredderArgs);
            }
        }

        public ICommand BackCommand => GetCommand(
            "BackCommand",
            () =>
            {
                TelemetryService.ButtonClick(new TelemetryButtonClickArgs
                {
                    ButtonName = "privacy_shredder_selection_back"
                });
                _fileShredderViewModel?.SetActivePage<FileShredderIntroViewModel>();
            });

        public ICommand AddFilesCommand => GetCommand(
            "AddFilesCommand",
            () =>
            {
                TelemetryService.ButtonClick(new TelemetryButtonClickArgs
                {
                    ButtonName = "privacy_shredder_selection_add_files"
                });

                // Multi-select lets one dialog pick add several files. Only an explicit true
                // result from the dialog adds them, so a cancelled dialog changes nothing.
                _openFileDialog.MultiSelect = true;

                if (_openFileDialog.ShowDialog() == true)
                {
                    AddItems(_openFileDialog.FileNames);
                }
            }
        );

        public ICommand AddFoldersCommand => GetCommand(
            "AddFoldersCommand",
            () =>
            {
                TelemetryService.ButtonClick(new TelemetryButtonClickArgs
                {
                    ButtonName = "privacy_shredder_selection_add_folder"
                });

                // A confirmed folder pick adds that single folder path as one item.
                if (_folderBrowserDialog.ShowDialog())
                {
                    AddItems(new List<string> { _folderBrowserDialog.SelectedPath });
                }
            }
        );

        public ICommand RemoveItemCommand => GetCommand<object>(
            "RemoveItemCommand",
            obj =>
            {
                TelemetryService.ButtonClick(new TelemetryButtonClickArgs
                {
                    ButtonName = "privacy_shredder_selection_remove_item"
                });
                // Anything that is not a ShredderItem, including null, is ignored. A removal fires
                // CollectionChanged, which updates HasItems.
                if (obj != null && obj is ShredderItem item)
                {
                    Items?.Remove(item);
                }
            });

        public FileShredderSelectionViewModel(
            IOpenFileDialog openFileDialog,
            IFolderBrowserDialog folderBrowserDialog,
            IFileShredderServiceClient fileShredderService,
            ITelemetryServiceClient telemetryService,
            ITranslationManager translationManager,
            IShredderItemFactory shredderItemFactory,
            FileShredderViewModel fileShredderViewModel,
            IProduct product) : base(telemetryService, translationManager, product)
        {
            _openFileDialog = openFileDialog;
            _folderBrowserDialog = folderBrowserDialog;
            _fileShredderService = fileShredderService;
            _shredderItemFactory = shredderItemFactory;
            _fileShredderViewModel = fileShredderViewModel;
            InitBreadCrumbNavigation();
        }

        /// <summary>
        /// Null until the page is entered from intro or done, and null again after leaving toward
        /// intro or progress.
        /// </summary>
        public ObservableCollection<ShredderItem> Items { get; private set; }

        public List<BreadCrumbItem> BreadCrumbItems { get; private set; }

        public object BreadCrumbProxyViewModel { get; set; }

        /// <summary>
        /// Raises a change notification on every set, even when the value stays the same.
        /// </summary>
        public bool HasItems
        {
            set
            {
                _hasItems = value;
                RaisePropertyChanged(nameof(HasItems));
            }
            get => _hasItems;
        }

        private void InitBreadCrumbNavigation()
        {
            BreadCrumbProxyViewModel = _fileShredderViewModel?.ParentViewModel;
            // The first crumb leads back to the parent privacy view unless the product uses the
            // pill menu style. The second names the shredder tool and is never clickable.
            BreadCrumbItems = new List<BreadCrumbItem>
            {
                new BreadCrumbItem { CanNavigateTo = Product.MainMenuStyle != MainMenuStyle.PillMenu, LocId = "MainMenuPrivacy", ViewKey = _fileShredderViewModel?.ParentDefaultViewKey },
                new BreadCrumbItem { CanNavigateTo = false, LocId = "FileShredderIntroTitle", ViewKey = "FileShredderIntro" }
            };
        }

        /// <summary>
        /// Paths already listed are skipped by exact, case-sensitive string comparison. Picking the
        /// same path twice adds it once, but two spellings that differ only in case are both kept.
        /// </summary>
        private void AddItems(IEnumerable<string> paths)
        {
            foreach (var path in paths)
            {
                if (Items.All(i => i.Path != path))
                {
                    Items.Add(_shredderItemFactory.Create(path));
                }
            }
        }

        /// <summary>
        /// A new collection is created only when arriving from intro or done, so returning from any
        /// other page keeps the current selection. The command is refreshed so it reflects the
        /// empty list before any change event fires.
        /// </summary>
        public override void OnShowView(object previousViewModel)
        {
            if (previousViewModel is FileShredderIntroViewModel ||
                previousViewModel is FileShredderDoneViewModel)
            {
                Items = new ObservableCollection<ShredderItem>();
                RaisePropertyChanged(nameof(Items));
                ShredCommand.UpdateCommand();
                Items.CollectionChanged += ItemsOnCollectionChanged;
            }
            base.OnShowView(previousViewModel);
        }

        /// <summary>
        /// Leaving for intro or progress detaches the handler and drops the list, so the next entry
        /// starts empty. HasItems is reset by hand because dropping the list raises no
        /// collection-changed event.
        /// </summary>
        public override void OnStartHidingView(object newViewModel)
        {
            if (newViewModel is FileShredderIntroViewModel ||
                newViewModel is FileShredderProgressViewModel)
            {
                Items.CollectionChanged -= ItemsOnCollectionChanged;
                Items = null;
                HasItems = false;
            }
            base.OnStartHidingView(newViewModel);
        }

        /// <summary>
        /// Runs on every add and remove. For example, removing the last of two items sets HasItems
        /// to false and disables the shred command.
        /// </summary>
        private void ItemsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            HasItems = Items.Count > 0;
            ShredCommand.UpdateCommand();
        }
    }
}
