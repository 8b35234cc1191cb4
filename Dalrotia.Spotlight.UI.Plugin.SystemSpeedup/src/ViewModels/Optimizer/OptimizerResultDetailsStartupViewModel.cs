/*
 * Backs the optimizer's startup-entries detail page. Each time the view is shown, it rebuilds the
 * grid columns from the startup-issue column definitions and asks the result items service for the
 * current category's items. The matching response is turned into cell view models behind a
 * sortable collection view. Title and GlobalIsChecked are both derived from how many cells are
 * checked. Checking one cell sends a per-item update to the service, while the global checkbox
 * sends a single category-wide update and mirrors its tri-state onto Category. Category must be
 * assigned before the view is shown, because its id is read without a null check.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.Optimizer;
using Dalrotia.Spotlight.UI.Common.MainMenu;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.CollectionItems;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.Styles.Controls;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Performance;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan;
using ColumnDefinition = Dalrotia.Spotlight.UI.ViewModels.ViewModels.ColumnDefinition;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.Optimizer
{
	[Export]
	public class OptimizerResultDetailsStartupViewModel : PerformanceViewModelBase
	{
		private readonly IResultItemsServiceClient _resultItemsService;

		private readonly OptimizerViewModel _optimizerViewModel;

		private readonly IMainMenuNotification _menuNotification;

		/// <summary>
		/// True between OnShowView and OnStartHidingView, so that language changes rebuild the
		/// columns and query again only while the page is visible.
		/// </summary>
		private bool _isShown;

		/// <summary>
		/// Stays above zero while the GlobalIsChecked setter updates every cell, so that
		/// CellIsCheckedChanged skips its per-item service call and notifications during that loop.
		/// </summary>
		private int _cellUpdatingCount;

		public object BreadCrumbProxyViewModel { get; set; }

		public List<BreadCrumbItem> BreadCrumbItems { get; set; }

		public GridViewColumnCollection ColumnCollection { get; } = new GridViewColumnCollection();

		/// <summary>
		/// Stays null until the first non-empty response for this category arrives.
		/// </summary>
		public List<StartupIssuesCellViewModel> IssueDetails { get; set; }

		public ListCollectionView ItemsView { get; private set; }

		public List<SortableHeader> SortableHeaders { get; private set; }

		public ICommand SortCommand => GetCommand("SortCommand", delegate(object o)
		{
			// The command parameter is the property name bound to the clicked header.
			ListSortingHelper.SortColumn(ColumnCollection, ItemsView, o as string);
		});

		public CategoryItem Category { get; set; }

		public OptimizerResultDetailsStartupViewModel(IResultItemsServiceClient resultItemsService, OptimizerViewModel optimizerViewModel, ITelemetryServiceClient telemetryService, ITranslationManager translationManager, IViewResolver viewResolver, IMainMenuNotification menuNotification, IProduct product)
			: base(telemetryService, translationManager, viewResolver, product)
		{
			_resultItemsService = resultItemsService;
			_optimizerViewModel = optimizerViewModel;
			_menuNotification = menuNotification;
			base.LanguageDependentProperties.AddRange(new List<string> { "Title", "Description" });
			InitBreadCrumbNavigation();
		}

		public string Title
		{
			get
			{
				// While IssueDetails is null, both counts fall back to 1, so the single-item,
				// fully selected text is shown. With 5 items and 3 checked, the partial-selection
				// text is formatted with 3 and 5. With an empty list, both counts are 0, so the
				// plural text is formatted with 0.
				int issueCount = IssueDetails?.Count ?? 1;
				int checkedCount = IssueDetails?.Sum((StartupIssuesCellViewModel item) => item.IsChecked ? 1 : 0) ?? 1;
				if (issueCount != checkedCount)
				{
					if (issueCount != 1)
					{
						return string.Format(base.Translation.Translate("SmartscanResultsSubtitleSlowPartialSelectionMore"), checkedCount, issueCount);
					}
					return base.Translation.Translate("SmartscanResultsSubtitleSlowPartialSelection1");
				}
				if (issueCount != 1)
				{
					return string.Format(base.Translation.Translate("SmartscanResultsSubtitleSlowMore"), issueCount);
				}
				return base.Translation.Translate("SmartscanResultsSubtitleSlow1");
			}
		}

		public string Description => base.Translation.Translate("SmartscanResultsSubtitleDescSlow");

		public ICommand BackCommand => GetCommand("BackCommand", delegate
		{
			_optimizerViewModel?.SetActivePage<OptimizerResultMainCategoriesViewModel>();
		});

		public override void OnShowView(object previousViewModel)
		{
			// Columns are rebuilt and items are queried again on every show, so the list is
			// refetched each time the page opens.
			_isShown = true;
			InitializeOrUpdateColumns();
			RaiseAllPropertiesChanged();
			base.OnShowView(previousViewModel);
		}

		public override void OnStartHidingView(object newViewModel)
		{
			// The view-model short name is compared case-insensitively, and the SmartScan menu
			// notification is raised when navigating to any page whose name does not start with
			// "smartscan".
			if (!ViewModel.GetViewModelShortName(newViewModel?.ToString()).ToLower().StartsWith("smartscan"))
			{
				_menuNotification.ShowNotification(typeof(SmartScanViewModel));
			}
			_isShown = false;
			base.OnStartHidingView(newViewModel);
		}

		protected override void OnLanguageChanged()
		{
			if (_isShown)
			{
				// Rebuilding the columns retranslates the header texts, and it also queries the
				// items again.
				InitializeOrUpdateColumns();
			}
			base.OnLanguageChanged();
		}

		private void InitBreadCrumbNavigation()
		{
			BreadCrumbProxyViewModel = _optimizerViewModel?.ParentViewModel;
			// Four levels are built. The performance root is navigable except when the main menu
			// style is MainPage, the two optimizer pages navigate through the optimizer view
			// model, and the last entry is this page itself and is not navigable.
			BreadCrumbItems = new List<BreadCrumbItem>
			{
				new BreadCrumbItem(null)
				{
					CanNavigateTo = (base.Product.MainMenuStyle != MainMenuStyle.MainPage),
					ViewKey = _optimizerViewModel?.ParentDefaultViewKey,
					LocId = "MainMenuPerformance"
				},
				new BreadCrumbItem(null)
				{
					CanNavigateTo = true,
					ViewKey = "OptimizerResultOverview",
					LocId = "OptimizerStartPageTitle",
					ProxyVm = _optimizerViewModel
				},
				new BreadCrumbItem(null)
				{
					CanNavigateTo = true,
					ViewKey = "OptimizerResultMainCategories",
					LocId = "OptimizerResultCategoriesBreadCrumb",
					ProxyVm = _optimizerViewModel
				},
				new BreadCrumbItem(null)
				{
					CanNavigateTo = false,
					LocId = "SmartScanResultIssueCategoryTitleStartupIssues"
				}
			};
			RaisePropertyChanged("BreadCrumbItems");
		}

		private void OnQueryItemsFinished(object sender, QueryCategoryItemsResponseArgs e)
		{
			// Responses for other categories are ignored and leave the handler waiting for this
			// category's answer, which unsubscribes it so each query delivers at most one result;
			// InitializeOrUpdateColumns subscribes again before every new query.
			if (e.CategoryId != Category.CategoryId)
			{
				return;
			}
			_resultItemsService.QueryItemsFinished -= OnQueryItemsFinished;
			// Responses with no items are ignored and leave the current list and view in place.
			if (e.Items.Any())
			{
				IssueDetails = new List<StartupIssuesCellViewModel>();
				foreach (BootResultItem item in e.Items)
				{
					// Each item becomes a detected startup entry with fixed start modes and kind.
					// Its numeric id is stored as a string, which CellIsCheckedChanged converts
					// back with Convert.ToInt64.
					StartupEntriesIssueDetail detail = new StartupEntriesIssueDetail(item.Id.ToString(), State.Detected, item.Title, StartupEntryStartMode.Unknown, StartupEntryStartMode.Normal, StartupEntryStartKind.AutoRunAll, item.Icon);
					IssueDetails.Add(new StartupIssuesCellViewModel(detail)
					{
						IsChecked = item.Checked
					});
				}
				// The default view for the new list replaces the previous view, and the grid
				// rebinds to it through the ItemsView notification.
				ItemsView = CollectionViewSource.GetDefaultView(IssueDetails) as ListCollectionView;
				RaisePropertyChanged("ItemsView");
				RaisePropertyChanged("Title");
				RaisePropertyChanged("GlobalIsChecked");
			}
		}

		private void InitializeOrUpdateColumns()
		{
			ColumnCollection.Clear();
			// SortableHeaders is built first because each column's Header is picked by lst.Count,
			// its position in the same definition array. For example, the third definition gets
			// SortableHeaders[2]. First throws if no StartupIssues entry exists.
			SortableHeaders = ColumnDefinition.IssueColumnDefinitions.First((KeyValuePair<IssueType, ColumnDefinition[]> i) => i.Key == IssueType.StartupIssues).Value.Select((ColumnDefinition cd) => new SortableHeader
			{
				Text = base.Translation.Translate(cd.LocId),
				PropertyName = cd.SortProp,
				TextMargin = cd.HeaderMargin,
				ShowSelectAll = cd.SelectAll
			}).ToList();
			ColumnCollection.AddRange(ColumnDefinition.IssueColumnDefinitions[IssueType.StartupIssues].Aggregate(new List<GridViewColumnEx>(), delegate(List<GridViewColumnEx> lst, ColumnDefinition cd)
			{
				lst.Add(new GridViewColumnEx
				{
					HeaderTemplate = (DataTemplate)Application.Current?.FindResource(cd.HeaderTemplate),
					CellTemplate = (DataTemplate)Application.Current?.FindResource(cd.CellTemplate),
					Header = SortableHeaders[lst.Count],
					Width = cd.Width,
					Stretch = cd.Stretch
				});
				return lst;
			}));
			// Subscribing before QueryItems lets the handler catch a response that arrives
			// synchronously. A handler still waiting for an earlier answer is removed first, so it
			// is not added twice.
			_resultItemsService.QueryItemsFinished -= OnQueryItemsFinished;
			_resultItemsService.QueryItemsFinished += OnQueryItemsFinished;
			_resultItemsService.QueryItems(new CategoryArgs
			{
				CategoryId = Category.CategoryId
			});
		}

		public void CellIsCheckedChanged(StartupIssuesCellViewModel cell)
		{
			// A cell that changes during a bulk update is skipped here, because the setter
			// persists all cells in one call.
			if (_cellUpdatingCount <= 0)
			{
				_resultItemsService.SetItemChecked(new SetItemCheckedArgs
				{
					CategoryId = Category.CategoryId,
					Id = Convert.ToInt64(cell.Id),
					Value = cell.IsChecked
				});
				RaisePropertyChanged("Title");
				RaisePropertyChanged("GlobalIsChecked");
			}
		}

		public bool? GlobalIsChecked
		{
			get
			{
				// Three-state result: false when there are no cells or none are checked, null when
				// some are checked, true when all are checked. For example, with 4 cells, 2
				// checked gives null and 4 checked gives true.
				bool? checkedState = false;
				if (IssueDetails != null && IssueDetails.Any())
				{
					int checkedCount = IssueDetails.Sum((StartupIssuesCellViewModel item) => item.IsChecked ? 1 : 0);
					if (checkedCount > 0)
					{
						checkedState = null;
					}
					if (checkedCount == IssueDetails.Count)
					{
						checkedState = true;
					}
				}
				// The static flag is cleared for the write to Category.IsChecked and restored
				// afterwards, so mirroring the state on every read runs with it disabled.
				CategoryItem.UpdateCheckedInDbEnabled = false;
				Category.IsChecked = checkedState;
				CategoryItem.UpdateCheckedInDbEnabled = true;
				return checkedState;
			}
			set
			{
				if (value.HasValue)
				{
					// The increment and the decrement in finally bracket the loop, so suppression
					// of per-cell callbacks ends even if setting a cell throws.
					Interlocked.Increment(ref _cellUpdatingCount);
					try
					{
						IssueDetails.ForEach(delegate(StartupIssuesCellViewModel d)
						{
							d.IsChecked = value.Value;
						});
					}
					finally
					{
						Interlocked.Decrement(ref _cellUpdatingCount);
					}
					RaisePropertyChanged("GlobalIsChecked");
					RaisePropertyChanged("Title");
					// The refresh redraws rows whose IsChecked changed, and then a single
					// category-wide call persists the value for every item.
					ItemsView.Refresh();
					_resultItemsService.SetAllCategoryItemsChecked(new SetCategoryCheckedArgs
					{
						CategoryId = Category.CategoryId,
						Value = value.Value
					});
				}
				else
				{
					// A null value, such as clicking the checkbox while it shows the indeterminate
					// state, re-enters this setter with false, which unchecks every cell.
					GlobalIsChecked = false;
				}
			}
		}
	}
}
