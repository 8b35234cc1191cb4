/*
 * Presents the details page for one smart scan issue type as a sortable grid of
 * SmartScanCellViewModel rows built from the base class's IssueType. Each time the page is shown
 * it rebuilds the grid columns and sortable headers from ColumnDefinition.IssueColumnDefinitions,
 * wraps a snapshot list of the cells in a ListCollectionView, and re-raises all properties. A
 * language change rebuilds the columns so the header texts are translated again. GlobalIsChecked
 * sets every cell at once and raises _cellUpdatingCount so that NotifySelectionChanged stays
 * silent until the bulk update ends. Separate flags derived from the issue type choose between the
 * generic grid, the VPN panel and the identity assistant panel.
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
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Core.Ui.Navigation;
using Dalrotia.Spotlight.UI.Common.MainMenu;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Styles.Controls;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.SmartScanResultItems;
using DryIoc;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan
{
    [Export]
    [Export(typeof(Details.IDefaultSmartScanResultDetailsViewModel))] // Not a typo we export all the VMs with their interface if they provide one, and for IDefaultSmartScanResultDetailsViewModel we want this to be resolvable as default
    [Navigation(typeof(SmartScanViewModel))]
    public class SmartScanResultSubCategoriesViewModel : Details.SmartScanResultDetailsViewModelBase,
        Details.IDefaultSmartScanResultDetailsViewModel
    {
        /// <summary>
        /// Cleared and refilled by InitializeOrUpdateColumns rather than replaced, so bindings to
        /// this instance see each rebuild.
        /// </summary>
        public ObservableCollection<GridViewColumn> ColumnCollection { get; } =
            new GridViewColumnCollection();

        private readonly IMainMenuNotification _menuNotification;
        private readonly INavigationService _navigationService;

        public SmartScanResultSubCategoriesViewModel(
            ISmartScanResult smartScanResult,
            IViewResolver viewResolver,
            IMainMenuNotification menuNotification,
            IProduct product,
            INavigationService navigationService,
            ITelemetryServiceClient telemetry,
            ITranslator translator
        ) 
        : base(smartScanResult, menuNotification, product, viewResolver, telemetry, translator)
        {
            _menuNotification = menuNotification;
            _navigationService = navigationService;

            // Registers the properties whose values come from the cell texts as language
            // dependent.
            LanguageDependentProperties.AddRange(new[]
            {
                nameof(IssueDetails),
                nameof(IdentityAssistantDescription),
                nameof(IdentityAssistantCTADescription),
            });
        }

        /// <summary>
        /// Built anew from IssueType on every read. With no issue type the Maybe is empty and an
        /// empty array is returned.
        /// </summary>
        public IEnumerable<SmartScanCellViewModel> IssueDetails =>
            IssueType.AsMaybe()
                .Select(d => SmartScanCellViewModel.GetDetailsForIssueType(d, false))
                .ValueOr(Array.Empty<SmartScanCellViewModel>());

        public ListCollectionView ItemsView { get; private set; }

        public List<SortableHeader> SortableHeaders { get; private set; }

        /// <summary>
        /// A parameter that isn't a string is passed on to ListSortingHelper as null.
        /// </summary>
        public ICommand SortCommand => GetCommand<object>("SortCommand", o =>
        {
            ListSortingHelper.SortColumn(ColumnCollection, ItemsView, o as string);
        });

        /// <summary>
        /// The exact complement of ShowVpnUI, so only one of the two panels is shown. A null
        /// IssueType counts as generic.
        /// </summary>
        public bool ShowGenericResults =>
            IssueType != Dalrotia.Spotlight.Common.Interface.Issues.IssueType.UnsecureWifi;

        public bool ShowVpnUI => IssueType == Dalrotia.Spotlight.Common.Interface.Issues.IssueType.UnsecureWifi;

        /// <summary>
        /// The identity assistant panel takes its description, call-to-action and e-mail texts from
        /// Text1, Text2 and Text3 of the first cell. The cell list is therefore expected to hold at
        /// least one entry for this issue type.
        /// </summary>
        public string IdentityAssistantDescription
        {
            get
            {
                if (!ShowIdentityAssistantUI)
                {
                    return string.Empty;
                }

                return IssueDetails.First().Text1;
            }
        }

        public string IdentityAssistantCTADescription
        {
            get
            {
                if (!ShowIdentityAssistantUI)
                {
                    return string.Empty;
                }

                return IssueDetails.First().Text2;
            }
        }

        public string IdentityAssistantEmail
        {
            get
            {
                if (!ShowIdentityAssistantUI)
                {
                    return string.Empty;
                }

                return IssueDetails.First().Text3;
            }
        }

        public bool ShowIdentityAssistantUI =>
            IssueType == Dalrotia.Spotlight.Common.Interface.Issues.IssueType.IdentityAssistantInactive;

        /// <summary>
        /// Above zero while GlobalIsChecked is writing every cell, and NotifySelectionChanged
        /// returns early during that time. Interlocked keeps the count consistent if changes
        /// interleave.
        /// </summary>
        private int _cellUpdatingCount;

        /// <summary>
        /// Tri-state header checkbox: false when no cell is checked, true when every cell is
        /// checked, and null otherwise. For example, 2 of 5 checked gives null. An empty list has
        /// zero checked cells and so reads false.
        /// </summary>
        public bool? GlobalIsChecked
        {
            get
            {
                var uncheckedCount = IssueDetails.Count(d => d.IsChecked);

                if (uncheckedCount == 0)
                {
                    return false;
                }

                return uncheckedCount == IssueDetails.Count()
                    ? true
                    : default(bool?);
            }
            set
            {
                // The counter is raised before any cell is touched and lowered in finally, so an
                // exception from a cell setter can't leave NotifySelectionChanged muted.
                try
                {
                    Interlocked.Increment(ref _cellUpdatingCount);
                    // A null value, as from an indeterminate checkbox, unchecks every cell through
                    // GetValueOrDefault.
                    IssueDetails.ForEach(d => d.IsChecked = value.GetValueOrDefault());
                }
                finally
                {
                    Interlocked.Decrement(ref _cellUpdatingCount);
                }

                // Raises the title once after the bulk change, in place of the per-cell updates
                // suppressed during the loop. Refresh makes the view re-read its items.
                RaisePropertyChanged(nameof(IssueTitle));
                ItemsView.Refresh();
            }
        }

        /// <summary>
        /// Columns are built before the view is created, and both exist before
        /// RaiseAllPropertiesChanged, so the bindings pick up fresh columns, headers and items.
        /// </summary>
        public override void OnShowView(object previousViewModel)
        {
            InitializeOrUpdateColumns(true);
            InitializeCollectionView();
            RaiseAllPropertiesChanged();
            base.OnShowView(previousViewModel);
        }

        public override void OnStartHidingView(object newViewModel)
        {
            // Leaving for a page whose short name doesn't start with "smartscan" (case ignored
            // through ToLower) shows a notification on the SmartScan main menu entry. Moving
            // between smart scan pages shows nothing.
            if (!ViewModel.GetViewModelShortName(newViewModel?.ToString()).ToLower()
                .StartsWith("smartscan"))
            {
                _menuNotification.ShowNotification(typeof(SmartScanViewModel));
            }

            base.OnStartHidingView(newViewModel);
        }

        /// <summary>
        /// Returns true for every issue type, which matches this class's export as the default
        /// details view model.
        /// </summary>
        public override bool Supports(IssueType issueType) => true;

        /// <summary>
        /// Returns without raising anything while a bulk update is in progress. Otherwise it
        /// re-raises IssueTitle and GlobalIsChecked so both reflect the current checks.
        /// </summary>
        public void NotifySelectionChanged()
        {
            if (_cellUpdatingCount > 0)
            {
                return;
            }

            RaisePropertyChanged(nameof(IssueTitle));
            RaisePropertyChanged(nameof(GlobalIsChecked));
        }

        protected override void NavigateToSelf()
        {
            _navigationService.NavigateTo<SmartScanResultSubCategoriesViewModel>();
        }

        protected override void OnLanguageChanged()
        {
            base.OnLanguageChanged();
            InitializeOrUpdateColumns(true);
        }

        private void InitializeCollectionView()
        {
            // ToList takes a snapshot of the cells at this moment, so the view must be rebuilt, as
            // OnShowView does, to show a different set.
            ItemsView = CollectionViewSource.GetDefaultView(IssueDetails.ToList()) as ListCollectionView;
            RaisePropertyChanged(nameof(ItemsView));
        }

        private void InitializeOrUpdateColumns(bool initSortableHeaders)
        {
            ColumnCollection.Clear();
            // A null IssueType is replaced by int.MaxValue as the lookup key, so the lookup never
            // gets a null key. When no entry matches, the grid gets no columns.
            var columnDefinitions = ColumnDefinition.IssueColumnDefinitions.GetValueOrDefault(
                IssueType ?? (IssueType)int.MaxValue, Array.Empty<ColumnDefinition>());

            if (initSortableHeaders)
            {
                // Rebuilds the headers with freshly translated texts. Both callers pass true, so
                // the headers follow the current language.
                SortableHeaders = columnDefinitions.Select(cd => new SortableHeader
                {
                    Text = Translation.Translate(cd.LocId),
                    PropertyName = cd.SortProp,
                    TextMargin = cd.HeaderMargin,
                    ShowSelectAll = cd.SelectAll
                }).ToList();
            }

            // Aggregate uses the list's running count as each column's position, pairing column n
            // with SortableHeaders[n]. This relies on SortableHeaders having been built from the
            // same definitions.
            ColumnCollection.AddRange(columnDefinitions.Aggregate(
                new List<GridViewColumnEx>(),
                (lst, cd) =>
                {
                    var gridViewColumn = new GridViewColumnEx();
                    // Without a running Application the lookup yields null, and the column gets no
                    // templates.
                    gridViewColumn.HeaderTemplate = (DataTemplate) Application.Current?.FindResource(cd.HeaderTemplate);
                    gridViewColumn.CellTemplate = (DataTemplate) Application.Current?.FindResource(cd.CellTemplate);
                    gridViewColumn.Header = SortableHeaders[lst.Count];
                    gridViewColumn.Width = cd.Width;
                    gridViewColumn.Stretch = cd.Stretch;
                    lst.Add(gridViewColumn);
                    return lst;
                })
            );
        }
    }
}
