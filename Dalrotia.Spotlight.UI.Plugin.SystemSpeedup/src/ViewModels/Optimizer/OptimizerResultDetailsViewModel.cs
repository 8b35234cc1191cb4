/*
 * Shows the items of one optimizer result category in a sortable grid and keeps their checked
 * state in step with the result-items service. On show, it builds the grid columns for the
 * category's item type, subscribes to QueryItemsFinished and asks the service for the category's
 * items. The handler wraps each item in a file or registry row, hooks its PropertyChanged and
 * builds the collection view on the UI thread. A single row's checkbox change goes to the service
 * through SetItemChecked, while the tri-state GlobalIsChecked header box applies one value to
 * every row and to the category through SetAllCategoryItemsChecked. Category and PreviousViews are
 * read on every show, so both must be set beforehand, and hiding clears the columns, view and
 * items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.Optimizer;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.CollectionItems;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance;
using DryIocAttributes;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.Optimizer
{
    [ExportEx]
    public class OptimizerResultDetailsViewModel : PerformanceViewModelBase
    {
        private readonly IResultItemsServiceClient _resultItemsService;
        private readonly OptimizerViewModel _optimizerViewModel;
        /// <summary>
        /// While false, a row's IsChecked change sends no SetItemChecked call, so a bulk change
        /// through the GlobalIsChecked setter is stored by one SetAllCategoryItemsChecked call
        /// instead of one call per row.
        /// </summary>
        private bool _updateCheckedInDb = true;
        /// <summary>
        /// True from OnShowView until OnStartHidingView, so a language change rebuilds the columns
        /// only while the page is on screen.
        /// </summary>
        private bool _isShown;

        /// <summary>
        /// Null until a non-empty answer for the current category arrives, and null again after
        /// hiding; GlobalIsChecked reads a null list as nothing checked.
        /// </summary>
        private List<OptimizerResultItemBase> _items;

        #region Commands

        public ICommand BackCommand => GetCommand("BackCommand", OnBackCommand);

        /// <summary>
        /// The parameter is the PropertyName of a column header, such as "Name", "Text1" or
        /// "Number2"; a non-string parameter, or a click before the items have arrived, is ignored.
        /// </summary>
        public ICommand SortCommand => GetCommand<object>("SortCommand", o =>
        {
            if (ItemsView == null || !(o is string @field)) return;
            ListSortingHelper.SortColumn(ColumnCollection, ItemsView, @field);
        });

        #endregion

        public OptimizerResultDetailsViewModel(ITelemetryServiceClient telemetryService,
            ITranslationManager translationManager,
            IViewResolver viewResolver,
            IResultItemsServiceClient resultItemsService,
            OptimizerViewModel optimizerViewModel,
            IProduct product)
            : base(telemetryService, translationManager, viewResolver, product)
        {
            _resultItemsService  = resultItemsService;
            _optimizerViewModel = optimizerViewModel;
            // Stays null when no optimizer view model is injected.
            BreadCrumbProxyViewModel = _optimizerViewModel?.ParentViewModel;
            LanguageDependentProperties.AddRange(new List<string> {"Title", "Description", "BreadCrumbItems"});
        }

        /// <summary>
        /// Clears and refills the same column collection: registry categories get a name and a key
        /// column, and any other item type gets name, path and size columns. Runs on every show and
        /// on a language change, so the header texts are translated again; a template stays null
        /// when there is no current Application.
        /// </summary>
        protected virtual void InitializeColumns()
        {
            ColumnCollection.Clear();

            // Only Registry picks the two-column layout, so any other ItemType gets the file
            // layout.
            if (Category.ItemType == ResultItemType.Registry)
            {
                ColumnCollection.Add(new GridViewColumn
                {
                    Width = 20.0,
                    CellTemplate = Application.Current?.FindResource("NameTemplate") as DataTemplate,
                    HeaderTemplate = Application.Current?.FindResource("TextHeader") as DataTemplate,
                    Header = new SortableHeader
                    {
                        Text = Translation.Translate("OptimizerRegistryItemName"),
                        PropertyName = "Name",
                        ShowSelectAll = true,
                        TextMargin = new Thickness(49, 0, 0, 0)
                    },
                });
                ColumnCollection.Add(new Styles.Controls.GridViewColumnEx
                {
                    Width = 80.0,
                    CellTemplate = Application.Current?.FindResource("Text1Template") as DataTemplate,
                    HeaderTemplate = Application.Current?.FindResource("TextHeader") as DataTemplate,
                    Header = new SortableHeader
                    {
                        Text = Translation.Translate("OptimizerRegistryItemKey"),
                        PropertyName = "Text1",
                        TextMargin = new Thickness(18, 0, 0, 0)
                    },
                    Stretch = true
                });
            }
            else
            {
                ColumnCollection.Add(new GridViewColumn
                {
                    Width = 19.0,
                    CellTemplate = Application.Current?.FindResource("NameTemplate") as DataTemplate,
                    HeaderTemplate = Application.Current?.FindResource("TextHeader") as DataTemplate,
                    Header = new SortableHeader
                    {
                        Text = Translation.Translate("OptimizerFileItemName"),
                        PropertyName = "Name",
                        ShowSelectAll = true,
                        TextMargin = new Thickness(49, 0, 0, 0)
                    },
                });
                ColumnCollection.Add(new Styles.Controls.GridViewColumnEx
                {
                    Width = 60.0,
                    CellTemplate = Application.Current?.FindResource("Text1Template") as DataTemplate,
                    HeaderTemplate = Application.Current?.FindResource("TextHeader") as DataTemplate,
                    Header = new SortableHeader
                    {
                        Text = Translation.Translate("OptimizerFileItemPath"),
                        PropertyName = "Text1",
                        TextMargin = new Thickness(18, 0, 0, 0)
                    },
                    Stretch = true
                });
                ColumnCollection.Add(new GridViewColumn
                {
                    Width = 21.0,
                    CellTemplate = Application.Current?.FindResource("Number2SizeTemplate") as DataTemplate,
                    HeaderTemplate = Application.Current?.FindResource("TextHeader") as DataTemplate,
                    Header = new SortableHeader
                    {
                        Text = Translation.Translate("OptimizerFileItemSize"),
                        PropertyName = "Number2",
                        TextMargin = new Thickness(18, 0, 0, 0)
                    },
                });
            }
        }

        public override void OnShowView(object previousViewModel)
        {
            InitializeColumns();
            // Removing the handler before adding it keeps exactly one subscription, even when the
            // page is shown again before an earlier query was answered.
            _resultItemsService.QueryItemsFinished -= OnQueryItemsFinished;
            _resultItemsService.QueryItemsFinished += OnQueryItemsFinished;
            // The answer comes back through the QueryItemsFinished event, not as a return value.
            _resultItemsService.QueryItems(new CategoryArgs {CategoryId = Category.CategoryId});

            // The crumbs run from the performance menu to the optimizer start page, then through
            // PreviousViews in order, and end with this page; one previous view gives four crumbs.
            BreadCrumbItems = new List<BreadCrumbItem>
            {
                new BreadCrumbItem(null)
                {
                    // The performance crumb is not clickable when the product's main menu style is
                    // PerformanceMainMenu.
                    CanNavigateTo = !(Product.MainMenuStyle ==
                                      MainMenuStyle.PerformanceMainMenu),
                    ViewKey = _optimizerViewModel.ParentDefaultViewKey,
                    LocId = "MainMenuPerformance"
                },
                new BreadCrumbItem(null)
                {
                    CanNavigateTo = true,
                    ViewKey = "OptimizerStart",
                    LocId = "OptimizerStartPageTitle",
                    ProxyVm = _optimizerViewModel
                }
            };

            PreviousViews.ForEach(b => { BreadCrumbItems.Add(b); });

            //last item in bread crumb - current page, not clickable
            BreadCrumbItems.Add(new BreadCrumbItem(null)
            {
                CanNavigateTo = false,
                ViewKey = "OptimizerResultDetails",
                LocId = Category.TitleId
            });

            // A null property name tells WPF bindings that every property changed, so Title,
            // Description, BreadCrumbItems and GlobalIsChecked are read again for the new
            // category.
            RaisePropertyChanged(null);

            if (!Category.SelectionConfirmed)
            {
                Category.SelectionConfirmed = true;
            }

            // Set before the base call, so a language change during the rest of the show already
            // rebuilds the columns.
            _isShown = true;
            base.OnShowView(previousViewModel);
        }

        public override void OnStartHidingView(object newViewModel)
        {
            // Dropping the items makes GlobalIsChecked read false until new items arrive; the
            // service subscription stays until an answer for the category removes it.
            ColumnCollection.Clear();
            ItemsView = null;
            _items = null;
            _isShown = false;
            base.OnStartHidingView(newViewModel);
        }

        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            if (_isShown)
            {
                InitializeColumns();
            }
        }

        void OnQueryItemsFinished(object sender, QueryCategoryItemsResponseArgs response)
        {
            // The handler unsubscribes itself once the answer for the current category arrives,
            // so one QueryItems call is answered once and a later show does not stack a second
            // handler on the shared service.
            // Responses for another category, or with no items, are dropped. In that case _items
            // stays null, no view is built and GlobalIsChecked reads false.
            if (response.CategoryId != Category.CategoryId) return;
            _resultItemsService.QueryItemsFinished -= OnQueryItemsFinished;
            if (response.Items.Any() == false) return;
            _items = new List<OptimizerResultItemBase>();

            // Each item is cast by the category's ItemType, so every item in the answer must be of
            // that category's kind.
            foreach (ResultItem item in response.Items)
            {
                OptimizerResultItemBase viewModel;

                if (Category.ItemType == ResultItemType.File)
                {
                    var fileItem = (FileResultItem) item;
                    viewModel = new CollectionItems.OptimizerFileItem(fileItem.FileName, fileItem.Path, fileItem.Size);
                }
                else
                {
                    var regItem = (RegistryResultItem) item;
                    viewModel = new CollectionItems.OptimizerRegistryItem(regItem.Key, regItem.Item);
                }

                // The Id lets SetItemChecked address this item later; IsChecked is copied before
                // PropertyChanged is hooked, so loading the stored value sends no call back to the
                // service.
                viewModel.Id = item.Id;
                viewModel.IsChecked = item.Checked;
                _items.Add(viewModel);
                viewModel.PropertyChanged += OnItemPropertyChanged;
            }

            // The view and its notifications go through UiThreadDispatcher, since the event may be
            // raised off the UI thread.
            UiThreadDispatcher.Invoke(() =>
            {
                ItemsView = CollectionViewSource.GetDefaultView(_items) as ListCollectionView;
                RaisePropertyChanged(nameof(ItemsView));
                RaisePropertyChanged(nameof(GlobalIsChecked));
            });
        }

        /// <summary>
        /// Runs for every property change of any row, so the header checkbox state is recomputed
        /// after each change.
        /// </summary>
        void OnItemPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            if (sender is OptimizerResultItemBase item)
            {
                // Only IsChecked changes are sent, and only outside a bulk change by the
                // GlobalIsChecked setter.
                if (args.PropertyName == "IsChecked" && _updateCheckedInDb)
                {
                    _resultItemsService.SetItemChecked(new SetItemCheckedArgs
                    {
                        Id = item.Id, CategoryId = Category.CategoryId, Value = item.IsChecked
                    });
                }
            }

            // Note: This needs to be called even if IsChecked is not changed listening to IsChecked property
            RaisePropertyChanged(nameof(GlobalIsChecked));
        }

        #region Public Properties

        #region Global properties
        /// <summary>
        /// The same GridViewColumnCollection instance is kept for the whole lifetime; it is only
        /// cleared and refilled.
        /// </summary>
        public ObservableCollection<GridViewColumn> ColumnCollection { get; } = new GridViewColumnCollection();
        
        public object BreadCrumbProxyViewModel { get; private set; }

        public List<BreadCrumbItem> BreadCrumbItems { get; private set; }
        public string Title => Category.Title;
        /// <summary>
        /// A category that is not recommended shows its warning text instead of its description.
        /// </summary>
        public string Description => !Category.IsRecommended ? Category.Warning : Category.Description;

        /// <summary>
        /// Null until the first answer arrives and after hiding; SortCommand does nothing while it
        /// is null.
        /// </summary>
        public ListCollectionView ItemsView { get; set; }

        /// <summary>
        /// Crumbs between the optimizer start page and this page; the ViewKey of the last one is
        /// the target of the back command.
        /// </summary>
        public List<BreadCrumbItem> PreviousViews { get; set; }

        public CategoryItem Category { get; set; }

        /// <summary>
        /// Tri-state header value: false when no row is checked or there are no rows, null when
        /// some are, true when all are. With three rows and one checked, the count 1 is above 0 and
        /// gives null, and since 1 is not 3 it stays null; with all three checked it becomes true.
        /// A row whose IsChecked is null counts as checked, because only false is excluded.
        /// </summary>
        public bool? GlobalIsChecked
        {
            get
            {
                bool? result = false;
                // Check if anything is selected
                if (_items != null && _items.Any() && _items.Sum(item => item.IsChecked != false ? 1 : 0) > 0)
                {
                    result = null;
                }
                // Check if all items are selected
                if (_items != null && _items.Any() && _items.Sum(item => item.IsChecked != false ? 1 : 0) == _items.Count)
                {
                    result = true;
                }

                // UpdateCheckedInDbEnabled is a flag on the CategoryItem type, not on this
                // category, so it is off for every category during this single write.
                CategoryItem.UpdateCheckedInDbEnabled = false; // this will avoid a db update while setting `IsChecked`
                Category.IsChecked = result;
                CategoryItem.UpdateCheckedInDbEnabled = true;

                return result;
            }
            set
            {
                // A non-null value is applied to every row without per-row service calls, then
                // stored for the whole category at once.
                if (value != null)
                {
                    _updateCheckedInDb = false;
                    if (_items != null)
                    {
                        // After the rows change, the view is set to null and then rebuilt, with a
                        // notification each time, so the bound list rebinds and shows the new
                        // states.
                        _items.ForEach(i => i.SetCheckedNoUiUpdate(value.Value));
                        ItemsView = null;
                        RaisePropertyChanged(nameof(ItemsView));
                        ItemsView = CollectionViewSource.GetDefaultView(_items) as ListCollectionView;
                        RaisePropertyChanged(nameof(ItemsView));
                    }

                    _updateCheckedInDb = true;
                    // Sent even when no items have arrived yet, so the category's stored state
                    // still follows the header box.
                    _resultItemsService.SetAllCategoryItemsChecked(new SetCategoryCheckedArgs
                    {
                        CategoryId = Category.CategoryId, Value = value.Value
                    });
                }
                else
                {
                    // A null value is turned into false: the recursive set unchecks every row and
                    // the category.
                    GlobalIsChecked = false;
                }

                // Raising this makes bindings read the getter again, which also copies the result
                // into Category.IsChecked.
                RaisePropertyChanged(nameof(GlobalIsChecked));
            }
        }

        #endregion //global properties

        #endregion //public properties

        /// <summary>
        /// Goes back to the last previous view, or to "OptimizerResultMainCategoriesViewModel" when
        /// PreviousViews is null or its last crumb has no ViewKey; nothing happens without an
        /// optimizer view model.
        /// </summary>
        private void OnBackCommand()
        {
            _optimizerViewModel?.SetActivePage(PreviousViews?.Last()?.ViewKey ?? "OptimizerResultMainCategoriesViewModel");
        }
    }
}
