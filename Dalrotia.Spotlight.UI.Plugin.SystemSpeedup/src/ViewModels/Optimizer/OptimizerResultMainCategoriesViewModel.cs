/*
 * Presents the optimizer's scan results as a tree of checkable categories, and keeps the selection
 * preset, the totals and the Optimize button in step with the ticks. SetCategories rebuilds the
 * tree from a flat list of result categories. It places each one under parents taken from the
 * static CategoriesMap and orders siblings by their position in that map. Preset picks and single
 * ticks both change the CategoryItem tree, and the root's CheckedChanged event then drives
 * UpdateSelectedPreset and the Optimize state. Ticks on unrecommended categories open a
 * confirmation dialog, whose answer is applied to the item held in _itemToCheck. Commands switch
 * the parent OptimizerViewModel between pages.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.Optimizer;
using Dalrotia.Spotlight.UI.Common.EventArgs;
using Dalrotia.Spotlight.UI.Common.Extensions;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.Args;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.CollectionItems;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.ModalDialogs;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.Styles.Converter;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.Optimizer
{
    [Export]
    public class OptimizerResultMainCategoriesViewModel : PerformanceViewModelBase
    {
        private readonly IMessageBox _messageBox;
        private readonly IResultItemsServiceClient _resultItemsService;
        /// <summary>
        /// Parent page host; every page switch and breadcrumb proxy goes through it, and each use
        /// is null-conditional.
        /// </summary>
        private readonly OptimizerViewModel _optimizerViewModel;
        /// <summary>
        /// The LatestChanges preset is kept here while it is out of Presets, so
        /// UpdateSelectedPreset can add the same instance back and remove it again.
        /// </summary>
        private readonly PresetItem _latestChangesPreset;
        /// <summary>
        /// Replaced on every SetCategories call; starts as an empty item, so Categories, Title and
        /// the size totals work before any results arrive.
        /// </summary>
        private CategoryItem _rootCategoryItem = new CategoryItem();
        /// <summary>
        /// Stays null until SetCategories runs, and UpdateSelectedPreset does nothing while it is
        /// null.
        /// </summary>
        private PresetItem _selectedPreset;
        private int _selectedPresetIndex;
        /// <summary>
        /// Target of the pending confirmation dialog: the root for select-all, or the item that
        /// raised CheckingUnrecommended. Both dialog callbacks act on whatever it holds when they
        /// run.
        /// </summary>
        private CategoryItem _itemToCheck;
        private bool _optimizeEnabled = true;

        /// <summary>
        /// Static hierarchy of known categories as (Id, ParentId, backend, warning); a null
        /// ParentId marks a top-level node. The list order is also the display order:
        /// OrderCategories numbers the entries 1 to 38 as listed. Only USER_DOWNLOADS carries a
        /// warning other than Undefined.
        /// </summary>
        private static readonly List<(string Id, string ParentId, ResultItemBackend ItemBackend, CategoryWarning Warning)> CategoriesMap =
            new List<(string, string parentId, ResultItemBackend backend, CategoryWarning warning)>
            {
                ("SPACE_TO_FREE_UP", null, ResultItemBackend.Path, CategoryWarning.Undefined),
                ("SYSTEM_JUNK", "SPACE_TO_FREE_UP", ResultItemBackend.Path, CategoryWarning.Undefined),
                ("SYSTEM_TEMP", "SYSTEM_JUNK", ResultItemBackend.Path, CategoryWarning.Undefined),
                ("SYSTEM_TEMP_INSTALL", "SYSTEM_JUNK", ResultItemBackend.Path, CategoryWarning.Undefined),
                ("INTERNET_JUNK", "SYSTEM_JUNK", ResultItemBackend.Path, CategoryWarning.Undefined),
                ("SYSTEM_REPORTS_LOGS", "SYSTEM_JUNK", ResultItemBackend.Path, CategoryWarning.Undefined),
                ("SYSTEM_BACKUP", "SYSTEM_JUNK", ResultItemBackend.Path, CategoryWarning.Undefined),
                ("SYSTEM_CACHE_FILES", "SYSTEM_JUNK", ResultItemBackend.Path, CategoryWarning.Undefined),
                ("SYSTEM_CACHE_FILES_UNSAFE", "SYSTEM_JUNK", ResultItemBackend.Path, CategoryWarning.Undefined),
                ("SYSTEM_HELP", "SYSTEM_JUNK", ResultItemBackend.Path, CategoryWarning.Undefined),
                ("SYSTEM_OS_INSTALL", "SYSTEM_JUNK", ResultItemBackend.Path, CategoryWarning.Undefined),
                ("SYSTEM_PREFETCH", "SYSTEM_JUNK", ResultItemBackend.Path, CategoryWarning.Undefined),
                ("SYSTEM_CRASH_DUMPS", "SYSTEM_JUNK", ResultItemBackend.Path, CategoryWarning.Undefined),
                ("SYSTEM_RETAIL_CONTENT", "SYSTEM_JUNK", ResultItemBackend.Path, CategoryWarning.Undefined),
                ("SYSTEM_SAMPLES", "SYSTEM_JUNK", ResultItemBackend.Path, CategoryWarning.Undefined),
                ("SYSTEM_UNUSED_FILES", "SYSTEM_JUNK", ResultItemBackend.Path, CategoryWarning.Undefined),
                ("SYSTEM_UPDATE_HOTFIX", "SYSTEM_JUNK", ResultItemBackend.Path, CategoryWarning.Undefined),
                ("WINDOWS_STORE", "SYSTEM_JUNK", ResultItemBackend.Path, CategoryWarning.Undefined),
                ("APPLICATION_JUNK", "SPACE_TO_FREE_UP", ResultItemBackend.Path, CategoryWarning.Undefined),
                ("APP_CACHE_FILES", "APPLICATION_JUNK", ResultItemBackend.Path, CategoryWarning.Undefined),
                ("APP_CRASH_DUMPS", "APPLICATION_JUNK", ResultItemBackend.Path, CategoryWarning.Undefined),
                ("APP_EMPTY_FOLDERS", "APPLICATION_JUNK", ResultItemBackend.Path, CategoryWarning.Undefined),
                ("APP_INSTALL_TEMP", "APPLICATION_JUNK", ResultItemBackend.Path, CategoryWarning.Undefined),
                ("APP_REPORTS_LOGS", "APPLICATION_JUNK", ResultItemBackend.Path, CategoryWarning.Undefined),
                ("APP_TEMP", "APPLICATION_JUNK", ResultItemBackend.Path, CategoryWarning.Undefined),
                ("APP_TEMP_INSTALL", "APPLICATION_JUNK", ResultItemBackend.Path, CategoryWarning.Undefined),
                ("APP_USAGE_HISTORY", "APPLICATION_JUNK", ResultItemBackend.Path, CategoryWarning.Undefined),
                ("APP_WINAPP2", "APPLICATION_JUNK", ResultItemBackend.Path, CategoryWarning.Undefined),
                ("INVALID_SHORTCUTS", "APPLICATION_JUNK", ResultItemBackend.Path, CategoryWarning.Undefined),
                ("OLD_SAVE_GAMES", "APPLICATION_JUNK", ResultItemBackend.Path, CategoryWarning.Undefined),
                ("POTENTIAL_BACKUP", "APPLICATION_JUNK", ResultItemBackend.Path, CategoryWarning.Undefined),
                ("POTENTIAL_CACHE", "APPLICATION_JUNK", ResultItemBackend.Path, CategoryWarning.Undefined),
                ("POTENTIAL_TEMP", "APPLICATION_JUNK", ResultItemBackend.Path, CategoryWarning.Undefined),
                ("UNUSED_APP_FILES", "APPLICATION_JUNK", ResultItemBackend.Path, CategoryWarning.Undefined),
                ("APP_BACKUP_UNSAFE", "UNUSED_APP_FILES", ResultItemBackend.Path, CategoryWarning.Undefined),
                ("USER_DOWNLOADS", "SPACE_TO_FREE_UP", ResultItemBackend.Path, CategoryWarning.Downloads),
                ("APPS_SLOWING_YOU_DOWN", null, ResultItemBackend.App, CategoryWarning.Undefined),
                ("APPS", "APPS_SLOWING_YOU_DOWN", ResultItemBackend.App, CategoryWarning.Undefined)
            };

        /// <summary>
        /// Built with all three presets, but the constructor takes LatestChanges out straight away,
        /// so the visible list starts with Recommended and SelectAll only.
        /// </summary>
        public ObservableCollection<PresetItem> Presets { get; } = new ObservableCollection<PresetItem>
        {
            new PresetItem(Preset.Recommended, "OptimizerRecommended"),
            new PresetItem(Preset.SelectAll, "OptimizerSelectAll"),
            new PresetItem(Preset.LatestChanges, "OptimizerLatestChanges")
        };

        public OptimizerResultMainCategoriesViewModel(
            IMessageBox messageBox, IResultItemsServiceClient resultItemsService, OptimizerViewModel optimizerViewModel,
            ITelemetryServiceClient telemetryService, ITranslationManager translationManager, IViewResolver viewResolver, IProduct product)
            : base(telemetryService, translationManager, viewResolver, product)
        {
            _messageBox = messageBox;
            _resultItemsService = resultItemsService;
            _optimizerViewModel = optimizerViewModel;
            // First throws if the preset is absent; it is always present here because the
            // initializer above adds it.
            _latestChangesPreset = Presets.First(item => item.Preset == Preset.LatestChanges);
            Presets.Remove(_latestChangesPreset);
            InitBreadCrumbNavigation();

            LanguageDependentProperties.Add(nameof(Title));
        }

        public void SetCategories(List<ResultCategory> categories)
        {
            _rootCategoryItem = new CategoryItem();

            // Both static flags are lowered while the tree is filled, so setting IsChecked on each
            // new item runs with them off. They are raised again before any user interaction.
            CategoryItem.UpdateCheckedInDbEnabled = false;
            CategoryItem.WarnOnCheckingUnrecommended = false;
            foreach (var category in categories)
            {
                // The parent chain is created before the item, so the item's constructor already
                // receives its final parent.
                var parentCategory = GetOrCreateParentCategory(category);

                // An id missing from CategoriesMap yields the default tuple, so its warning and
                // map backend are the enum defaults and GetOrCreateParentCategory places it
                // directly under the root.
                var categoryMapEntry = CategoriesMap.FirstOrDefault(item => item.Id == category.CategoryId);
                // The item's own backend comes from the result, while its unit below comes from
                // the map entry's backend.
                var item = new CategoryItem(_resultItemsService, category.CategoryId, category.Backend, categoryMapEntry.Warning, parentCategory);
                parentCategory.Items.Add(item);
                item.TotalItems = category.ItemsCount;
                item.TotalSize = category.ItemsSize;
                // An explicit Checked value from the result wins; only when it is null is the
                // state derived from the item counts.
                item.IsChecked = category.Checked ?? GetCheckedState(category.ItemsCount, category.ItemsChecked);
                item.IsRecommended = category.DefaultChecked;
                item.Unit = GetAmountUnit(categoryMapEntry.ItemBackend);
                item.HasDetails = true;
                item.ItemType = category.ItemType;
            }
            CategoryItem.UpdateCheckedInDbEnabled = true;
            CategoryItem.WarnOnCheckingUnrecommended = true;
            // Sorting runs after every category has been inserted, so parents created late still
            // end up in map order.
            OrderCategories();

            // Each rebuild starts from Recommended, whatever was chosen before;
            // UpdateSelectedPreset corrects it on the next tick change.
            _selectedPreset = Presets.First(item => item.Preset == Preset.Recommended);
            _rootCategoryItem.CheckedChanged += OnCheckedChanged;
            // Removing before adding keeps exactly one subscription of this instance on the static
            // event, even when SetCategories runs several times.
            CategoryItem.CheckingUnrecommended -= OnSelectingUnsafeCategory;
            CategoryItem.CheckingUnrecommended += OnSelectingUnsafeCategory;

            // Property notifications are raised through the UI dispatcher, so SetCategories may be
            // called from another thread.
            UiThreadDispatcher.Invoke(UpdateUI);
        }

        public object BreadCrumbProxyViewModel { get; private set; }
        public List<BreadCrumbItem> BreadCrumbItems { get; private set; }

        public List<CategoryItem> Categories => _rootCategoryItem.Items;
        public long SelectedItemsSize => _rootCategoryItem.SelectedSize;
        public long FoundItemsSize => _rootCategoryItem.TotalSize;

        /// <summary>
        /// The setter always re-evaluates the command's can-execute state, even if the value did
        /// not change.
        /// </summary>
        public bool OptimizeEnabled
        {
            get => _optimizeEnabled;
            set
            {
                _optimizeEnabled = value;
                OptimizeCommand.UpdateCommand();
            }
        }

        public ICommand OptimizeCommand
        {
            get
            {
                // GetCommand is keyed by name, so the command is the same one that the
                // OptimizeEnabled setter refreshes.
                return GetCommand(nameof(OptimizeCommand), new System.Action(() => { _optimizerViewModel?.SetActivePage<OptimizerOptimizingViewModel>(); }), new System.Func<bool>(() => OptimizeEnabled));
            }
        }

        public ICommand CancelCommand
        {
            get
            {
                return GetCommand(nameof(CancelCommand), new System.Action(() => { _optimizerViewModel?.SetActivePage<OptimizerResultOverviewViewModel>(); }));
            }
        }

        public ICommand DetailsCommand
        {
            get
            {
                // The parameter is the clicked row. Rows with children open the sub-category page;
                // leaves open either the startup details page or the generic details page.
                return GetCommand<object>(nameof(DetailsCommand),
                    new System.Action<object>((obj) =>
                    {
                        // Non-CategoryItem parameters and rows that do not offer deeper navigation
                        // are ignored.
                        if (!(obj is CategoryItem item) || !item.ShowNavigationToDeeperView)
                        {
                            return;
                        }

                        if (item.Items.Count > 0)
                        {
                            // The target view model is given its category before the page switch,
                            // so it is populated when shown.
                            ViewModel.GetViewModel<OptimizerResultCategoriesViewModel>().Category = item;
                            _optimizerViewModel?.SetActivePage<OptimizerResultCategoriesViewModel>();
                            return;
                        }

                        if (item.ItemType == ResultItemType.Startup)
                        {
                            ViewModel.GetViewModel<OptimizerResultDetailsStartupViewModel>().Category = item;
                            _optimizerViewModel?.SetActivePage<OptimizerResultDetailsStartupViewModel>();
                            return;
                        }

                        var parentVm = ViewModel.GetViewModel<OptimizerResultDetailsViewModel>();
                        parentVm.Category = item;
                        // The generic details page gets a breadcrumb entry pointing back to this
                        // view through the optimizer view model.
                        parentVm.PreviousViews = new List<BreadCrumbItem>()
                        {
                            new BreadCrumbItem(null) { CanNavigateTo = true, LocId = "OptimizerResultCategoriesBreadCrumb", ViewKey = "OptimizerResultMainCategories", ProxyVm = _optimizerViewModel }
                        };
                        _optimizerViewModel?.SetActivePage<OptimizerResultDetailsViewModel>();
                    }));
            }
        }

        public PresetItem SelectedPreset
        {
            get => _selectedPreset;
            set
            {
                // Recommended is applied, then stored. SelectAll returns without storing, because
                // SelectAll stores the preset itself or defers to the confirmation dialog. Any
                // other preset, such as LatestChanges, is only stored.
                switch (value.Preset)
                {
                    case Preset.Recommended:
                        SelectRecommended();
                        break;

                    case Preset.SelectAll:
                        SelectAll();
                        return;
                }
                _selectedPreset = value;
            }
        }

        public int SelectedPresetIndex
        {
            get => _selectedPresetIndex;
            set
            {
                // Raises a change even for the same value; OnConfirmSelectingAll relies on this to
                // push the bound selector back to the previous preset.
                _selectedPresetIndex = value;
                RaisePropertyChanged(nameof(SelectedPresetIndex));
            }
        }

        public string Title
        {
            get
            {
                // With no categories yet, the title is empty rather than a count of zero.
                if (_rootCategoryItem == null || !_rootCategoryItem.Items.Any())
                {
                    return string.Empty;
                }
                var amount = _rootCategoryItem.TotalItems;
                // The byte total is formatted by the UI's file size converter with invariant
                // culture, and the result becomes the second format argument.
                var size = new FileSizeConverter().Convert(_rootCategoryItem.TotalSize, null, null, System.Globalization.CultureInfo.InvariantCulture);

                return string.Format(Translation.Translate("OptimizerResultCategoriesTitle"), amount, size);
            }
        }

        private void InitBreadCrumbNavigation()
        {
            // Breadcrumbs resolve navigation through the optimizer's parent, not through this
            // page.
            BreadCrumbProxyViewModel = _optimizerViewModel?.ParentViewModel;

            BreadCrumbItems = new List<BreadCrumbItem>
            {
                new BreadCrumbItem(null)
                {
                    // The first crumb is clickable unless the product uses the top menu style.
                    CanNavigateTo = Product.MainMenuStyle != MainMenuStyle.Topmenu,
                    LocId = "MainMenuPerformance",
                    ViewKey = _optimizerViewModel?.ParentDefaultViewKey
                },
                new BreadCrumbItem(null) { CanNavigateTo = true, ViewKey = "OptimizerResultOverview",  LocId = "OptimizerStartPageTitle", ProxyVm = _optimizerViewModel },
                new BreadCrumbItem(null) { CanNavigateTo = false, LocId = "OptimizerResultCategoriesBreadCrumb" }
            };
        }

        private void OrderCategories()
        {
            var i = 0;
            // ++i runs before each pair is made, so the ranks start at 1: SPACE_TO_FREE_UP gets 1,
            // SYSTEM_JUNK 2, APPS 38. ToDictionary needs unique ids, which the map has.
            var orders = CategoriesMap.Select(item => new KeyValuePair<string, int>(item.Id, ++i)).ToDictionary(item => item.Key, item => item.Value);
            _rootCategoryItem.SortChildren(orders);
        }

        /// <summary>
        /// Maps the counts to a three-state tick: (0, 0) or (5, 0) gives false, (5, 5) gives true,
        /// and (5, 2) gives null for a partial selection.
        /// </summary>
        private bool? GetCheckedState(long itemsCount, long itemsChecked)
        {
            if (itemsCount == 0 || itemsChecked == 0)
            {
                return false;
            }

            if (itemsCount == itemsChecked)
            {
                return true;
            }

            return null;
        }

        private void UpdateUI()
        {
            RaisePropertyChanged(nameof(Categories));
            RaisePropertyChanged(nameof(SelectedPreset));
            RaisePropertyChanged(nameof(Title));
            RaisePropertyChanged(nameof(SelectedItemsSize));
            RaisePropertyChanged(nameof(FoundItemsSize));
        }

        /// <summary>
        /// Called without an argument, it applies the Recommended preset to the whole tree as one
        /// batch. Called with an item, it recurses and sets each leaf's tick to its recommended
        /// flag.
        /// </summary>
        private void SelectRecommended(CategoryItem item = null)
        {
            if (item == null)
            {
                // Unsubscribing stops each leaf change from re-running the preset and Optimize
                // logic; the single OnCheckedChanged call below does that once at the end.
                _rootCategoryItem.CheckedChanged -= OnCheckedChanged;
                CategoryItem.UpdateCheckedInDbEnabled = false;
                SelectRecommended(_rootCategoryItem);
                CategoryItem.UpdateCheckedInDbEnabled = true;
                // Every leaf is sent to the service in one call, paired with its recommended flag.
                // This reflects the values just set while the per-item flag was lowered.
                _resultItemsService.SetCategoriesChecked(new SetCategoriesCheckedArgs
                {
                    CategoriesChecked = _rootCategoryItem.GetLeaves().Select(it => (it.CategoryId, it.IsRecommended)).ToList()
                });
                _rootCategoryItem.CheckedChanged += OnCheckedChanged;
                OnCheckedChanged(this, System.EventArgs.Empty);
                return;
            }

            foreach (var sub in item.Items)
            {
                // Nodes with children are not assigned directly; only leaves receive a value.
                if (sub.Items.Count > 0)
                {
                    SelectRecommended(sub);
                    continue;
                }

                sub.IsChecked = sub.IsRecommended;
            }
        }

        private void SelectAll()
        {
            _itemToCheck = _rootCategoryItem;
            if (_rootCategoryItem.IsSelectConfirmationNeeded())
            {
                // Counts the unrecommended children of the first top-level category; the
                // null-conditionals make an empty tree give false.
                var hasSingleUnrecommendedChild = Categories?.FirstOrDefault()?.Items?.Count(c => !c.IsRecommended) == 1;

                // With exactly one such child, its warning picks the text. A child with
                // CategoryWarning.Downloads, for example, gives
                // "OptimizerConfirmSelectDownloadsDescription"; otherwise the generic select-all
                // text is used.
                var descriptionLocId = hasSingleUnrecommendedChild ?
                    $"OptimizerConfirmSelect{Categories.First().Items.First(c => !c.IsRecommended).CategoryWarning}Description" :
                    "OptimizerConfirmSelectAllDescription";

                // No ticks change yet; OnConfirmSelectingAll decides, using the root stored in
                // _itemToCheck above.
                _messageBox.Show(ViewModel.GetViewModel<SelectConfirmDialogViewModel>(), Translation.Translate("OptimizerConfirmSelectAll"), Translation.Translate(descriptionLocId), OnConfirmSelectingAll);
                return;
            }

            CategoryItem.WarnOnCheckingUnrecommended = false;
            CategoryItem.UpdateCheckedInDbEnabled = false;
            // The root is set before the leaves, and both flags are lowered around it, so the mass
            // change raises no unrecommended prompt through the flag.
            _rootCategoryItem.IsChecked = true;
            foreach (var item in _rootCategoryItem.GetLeaves())
            {
                item.IsChecked = true;
            }
            CategoryItem.WarnOnCheckingUnrecommended = true;
            CategoryItem.UpdateCheckedInDbEnabled = true;

            // One batch update marks every leaf as checked in the service.
            _resultItemsService.SetCategoriesChecked(new SetCategoriesCheckedArgs
            {
                CategoriesChecked = _rootCategoryItem.GetLeaves().Select(it => (it.CategoryId, true)).ToList()
            });

            // The preset is stored only after the ticks are applied, so a cancelled dialog leaves
            // the previous preset in place.
            _selectedPreset = Presets.First(item => item.Preset == Preset.SelectAll);
            RaisePropertyChanged(nameof(SelectedPreset));
        }

        private void UpdateSelectedPreset()
        {
            if (_selectedPreset == null)
            {
                return;
            }

            Preset newPreset;
            // Every leaf matching its recommended flag counts as Recommended, even if the root is
            // fully checked.
            if (_rootCategoryItem.GetLeaves().All(item => item.IsChecked == item.IsRecommended))
            {
                newPreset = Preset.Recommended;
            }
            else
            {
                // A fully checked root means SelectAll; a partial or empty selection falls to
                // LatestChanges.
                newPreset = _rootCategoryItem.IsChecked == true ? Preset.SelectAll : Preset.LatestChanges;
            }

            if (_selectedPreset.Preset == newPreset)
            {
                return;
            }

            if (newPreset == Preset.LatestChanges)
            {
                // The LatestChanges entry is appended only while it is absent, so it never appears
                // twice.
                if (!Presets.Contains(_latestChangesPreset))
                {
                    Presets.Add(_latestChangesPreset);
                }
                _selectedPreset = _latestChangesPreset;
                RaisePropertyChanged(nameof(SelectedPreset));
                return;
            }

            var previousPreset = _selectedPreset;
            _selectedPreset = Presets.First(item => item.Preset == newPreset);
            RaisePropertyChanged(nameof(SelectedPreset));

            // Leaving LatestChanges for another preset takes its entry back out of the list. This
            // is done after the new selection is raised, so the selector is not left pointing at a
            // removed entry.
            if (previousPreset.Preset == Preset.LatestChanges)
            {
                Presets.Remove(_latestChangesPreset);
            }
        }

        /// <summary>
        /// Walks up the map to the top-level ancestor, then walks down from the root, creating
        /// missing levels. For SYSTEM_TEMP the chain is SYSTEM_JUNK, then SPACE_TO_FREE_UP;
        /// reversed, it creates or finds SPACE_TO_FREE_UP under the root and SYSTEM_JUNK under
        /// that, and returns SYSTEM_JUNK.
        /// </summary>
        private CategoryItem GetOrCreateParentCategory(ResultCategory category)
        {
            var parentIds = new List<string>();

            var categoryId = category.CategoryId;
            var categoryMapEntry = CategoriesMap.FirstOrDefault(item => item.Id == categoryId);
            while ((categoryId = categoryMapEntry.ParentId) != null)
            {
                parentIds.Add(categoryId);
                categoryMapEntry = CategoriesMap.FirstOrDefault(item => item.Id == categoryId);
            }

            parentIds.Reverse();
            var currentParent = _rootCategoryItem;
            foreach (var parentId in parentIds)
            {
                // Existing nodes are reused by id, so categories that share parents land in the
                // same subtree.
                var subCategory = currentParent.Items.FirstOrDefault(it => it.CategoryId == parentId);
                if (subCategory == null)
                {
                    categoryMapEntry = CategoriesMap.FirstOrDefault(item => item.Id == parentId);
                    // Created parents take their backend and warning from the map. Totals and
                    // ticks are set here only for result categories.
                    subCategory = new CategoryItem(_resultItemsService, categoryMapEntry.Id, categoryMapEntry.ItemBackend, categoryMapEntry.Warning, currentParent);
                    currentParent.Items.Add(subCategory);
                }

                currentParent = subCategory;
            }

            return currentParent;
        }

        private void OnSelectingUnsafeCategory(object sender, CheckingUnrecommendedEventArgs args)
        {
            // Handles the static CheckingUnrecommended event by remembering the item and asking
            // for confirmation with texts chosen by the event.
            _itemToCheck = args.Item;
            _messageBox.Show(ViewModel.GetViewModel<SelectConfirmDialogViewModel>(), Translation.Translate(args.WarningMessageLocId), Translation.Translate(args.WarningDescriptionLocId), OnConfirmSelectingUnsafeCategory);
        }

        private void OnConfirmSelectingUnsafeCategory(ModalDialogResultEventArgs args)
        {
            CategoryItem.WarnOnCheckingUnrecommended = false;
            // The dialog answer becomes the tick: Ok checks the item, any other result unchecks
            // it. The warning flag is lowered around the assignment.
            _itemToCheck.IsChecked = args.Result == ModalDialogResult.Ok;
            CategoryItem.WarnOnCheckingUnrecommended = true;
        }

        private void OnConfirmSelectingAll(ModalDialogResultEventArgs args)
        {
            if (args.Result == ModalDialogResult.Ok)
            {
                // On Ok, the root stored by SelectAll is checked through the same path, and then
                // SelectAll runs again to apply the preset.
                OnConfirmSelectingUnsafeCategory(args);
                SelectAll();
            }
            else
            {
                // On cancel, the stored preset is still the previous one, because the SelectAll
                // branch of the setter did not store its value; re-raising the index resets the
                // selector to it.
                SelectedPresetIndex = Presets.IndexOf(_selectedPreset);
            }
        }

        private void OnCheckedChanged(object sender, System.EventArgs e)
        {
            UpdateSelectedPreset();
            // Optimize is disabled only when nothing is checked. A null (partial) root still
            // enables it.
            OptimizeEnabled = _rootCategoryItem.IsChecked != false;
            // The overview page shares the same Optimize state.
            ViewModel.GetViewModel<OptimizerResultOverviewViewModel>().OptimizeEnabled = OptimizeEnabled;
            RaisePropertyChanged(nameof(SelectedItemsSize));
            RaisePropertyChanged(nameof(FoundItemsSize));
        }

        /// <summary>
        /// Path results are measured by size, Registry and Service results by count, and App
        /// results by number of apps; any other backend throws.
        /// </summary>
        private Plugin.SystemSpeedup.CollectionItems.AmountUnit GetAmountUnit(ResultItemBackend itemBackend)
        {
            switch (itemBackend)
            {
                case ResultItemBackend.Path:
                    return Plugin.SystemSpeedup.CollectionItems.AmountUnit.Size;
                case ResultItemBackend.Registry:
                case ResultItemBackend.Service:
                    return Plugin.SystemSpeedup.CollectionItems.AmountUnit.Number;
                case ResultItemBackend.App:
                    return Plugin.SystemSpeedup.CollectionItems.AmountUnit.Apps;
                default:
                    throw new ArgumentOutOfRangeException(nameof(itemBackend), itemBackend, "Not supported");
            }
        }
    }
}
