/*
 * Lets the user pick which file types the duplicate file finder scans. Each time the view is
 * shown, the list is rebuilt from saved settings, or from every KnownFileType value when nothing
 * is saved. Each item's change events then refresh AnySelected and SelectAll. The scan command
 * saves the list through the service and asks the parent finder view model to switch to the
 * searching page, and the back command switches to the folder-choosing page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.DuplicateFileFinder;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.DuplicateFileFinder
{
    [Export]
    public class DuplicateFileFinderChooseFileTypesViewModel : PerformanceViewModelBase
    {
        private readonly DuplicateFileFinderViewModel _duplicateFinderViewModel;
        private readonly IImagePathProvider _imagePathProvider;
        private readonly IDuplicateFileFinderServiceClient _service;

        public DuplicateFileFinderChooseFileTypesViewModel(IDuplicateFileFinderServiceClient duplicateFileFinderService,
                                                           DuplicateFileFinderViewModel duplicateFinderViewModel,
                                                           ITelemetryServiceClient telemetryService,
                                                           ITranslationManager translationManager,
                                                           IViewResolver viewResolver,
                                                           IProduct product,
                                                           IImagePathProvider imagePathProvider)
            : base(telemetryService, translationManager, viewResolver, product)
        {
            _service = duplicateFileFinderService;
            _duplicateFinderViewModel = duplicateFinderViewModel;
            _imagePathProvider = imagePathProvider;
            ColumnCollection = new List<FileTypeItem>();
            // This must run after the parent view model field is assigned, because building the
            // breadcrumbs reads that field without a null check.
            InitBreadCrumbNavigation();

            // In the next step, when GetCommand yields a Prism DelegateCommand, it re-queries
            // CanExecute whenever AnySelected raises PropertyChanged; if the cast fails, the
            // null-conditional skips the hookup.
            LanguageDependentProperties.AddRange(new List<string> { nameof(BreadCrumbItems) });
            (ScanCommand as DelegateCommand)?.ObservesCanExecute(() => AnySelected);
        }

        public object BreadCrumbProxyViewModel { get; private set; }
        public List<BreadCrumbItem> BreadCrumbItems { get; private set; }
        public List<FileTypeItem> ColumnCollection { get; }

        /// <summary>
        /// Returns false for an empty list, so scanning cannot start with no file types shown.
        /// </summary>
        public bool AnySelected => ColumnCollection.Any(i => i.Selected);

        public bool SelectAll
        {
            get
            {
                // All returns true on an empty list, so SelectAll reads true before any items are
                // loaded.
                return ColumnCollection.All(i => i.Selected);
            }
            set
            {
                // Because of this guard, clearing SelectAll while only some items are selected
                // does nothing: with 2 of 3 selected, SelectAll is false, so setting it to false
                // leaves both selected, while setting it to true selects all three.
                if (value != SelectAll)
                {
                    // Each item's setter fires its own PropertyChanged, so the handlers hooked up
                    // in OnShowView re-raise AnySelected and SelectAll once per item.
                    ColumnCollection.ForEach(i => i.Selected = value);
                }
            }
        }

        public ICommand ScanCommand
        {
            get
            {
                return GetCommand(
                    nameof(ScanCommand),
                    () =>
                    {
                        // The Item of every entry is saved, not only the selected ones.
                        _service.SaveSettings(new DuplicateFileFinderSettingsArgs() { FileTypes = ColumnCollection.Select(t => t.Item).ToList() });
                        _duplicateFinderViewModel?.SetActivePage<DuplicateFileFinderSearchingViewModel>();
                    },
                    () => AnySelected);
            }
        }

        public ICommand BackCommand
        {
            get
            {
                return GetCommand(
                    nameof(BackCommand),
                    () => _duplicateFinderViewModel?.SetActivePage<DuplicateFileFinderChooseFoldersViewModel>());
            }
        }

        public override void OnShowView(object previousViewModel)
        {
            // The list is recreated on every show, so old items and their handlers drop out with
            // it, and no item gets a second subscription.
            ColumnCollection.Clear();
            var settings = _service.LoadSettings();
            var fileTypes = settings?.FileTypes;
            // An empty saved list is treated like a missing one and falls back to every
            // KnownFileType value.
            if (fileTypes != null && fileTypes.Any())
            {
                fileTypes.ForEach(i => ColumnCollection.Add(new FileTypeItem(i, _imagePathProvider)));
            }
            else
            {
                ((KnownFileType[])Enum.GetValues(typeof(KnownFileType))).ForEach(
                    i => ColumnCollection.Add(new FileTypeItem(new FileTypeSelectionItem { FileType = i }, _imagePathProvider)));
            }

            ColumnCollection.ForEach(i => i.PropertyChanged += (s, e) =>
            {
                // Only changes to Selected matter here; other property changes on an item are
                // ignored.
                if (e?.PropertyName == nameof(FileTypeItem.Selected) && s is FileTypeItem)
                {
                    RaisePropertyChanged(nameof(AnySelected));
                    RaisePropertyChanged(nameof(SelectAll));
                }
            });

            // A null property name signals that every property changed, so bindings pick up the
            // rebuilt list.
            RaisePropertyChanged(null);

            base.OnShowView(previousViewModel);
        }

        private void InitBreadCrumbNavigation()
        {
            // Breadcrumb navigation is routed through the parent's own parent view model.
            BreadCrumbProxyViewModel = _duplicateFinderViewModel.ParentViewModel;
            BreadCrumbItems = new List<BreadCrumbItem>()
            {
                new BreadCrumbItem((ITranslationManager)null)
                {
                    // The first crumb is navigable unless the product shows only a top menu; the
                    // second is the current page and is never navigable.
                    CanNavigateTo = Product.MainMenuStyle != MainMenuStyle.TopMenuOnly,
                    LocId = "MainMenuPerformance",
                    ViewKey = _duplicateFinderViewModel.ParentDefaultViewKey
                },
                new BreadCrumbItem((ITranslationManager)null)
                {
                    CanNavigateTo = false,
                    LocId = "PerformanceDuplicateFilesFinderTileTitle"
                }
            };
        }
    }
}
