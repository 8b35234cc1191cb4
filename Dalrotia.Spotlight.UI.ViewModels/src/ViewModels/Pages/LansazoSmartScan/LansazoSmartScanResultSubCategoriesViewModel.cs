/*
 * Shows the detail rows of one smart scan finding. Initialize picks the finding whose issue type
 * matches from the scan result. It then builds grid columns and sortable headers from that issue
 * type's column definitions, and wraps the detail cells in a list view that SortCommand sorts.
 * Titles, the brush and the flags that choose generic, VPN or identity assistant UI all come from
 * that finding and its issue type. GlobalIsChecked reads and sets the check state of every cell,
 * and a counter keeps NotifySelectionChanged quiet while it does.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.UI.Common.Extensions;
using Dalrotia.Spotlight.UI.Common.Interfaces;
using Dalrotia.Spotlight.UI.Common.MainMenu;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Styles.Controls;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.SmartScanResultItems;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.SmartScan;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.LansazoSmartScan
{
    [ExportEx]
    public class LansazoSmartScanResultSubCategoriesViewModel : ViewModel
    {
        private readonly ISmartScanResult _smartScanResult;
        private readonly IMainMenuNotification _menuNotification;
        private readonly ILansazoSmartScanContext _lansazoSmartScanContext;
        private readonly IMessageBox _messageBox;
        private readonly IAppResources _appResources;
        /// <summary>
        /// Set only by Initialize; until then Title, Subtitle, SelectionText and IssueType return
        /// null through the null-conditional reads.
        /// </summary>
        private Spotlight.UI.ViewModels.ViewModels.SmartScanFindings.LansazoScanFindingViewModel _findingViewModel = null!;
        /// <summary>
        /// Counts bulk check updates in progress; while it is above zero, NotifySelectionChanged
        /// raises nothing.
        /// </summary>
        private int _cellUpdatingCount = 0;

        public string Title => _findingViewModel?.Label;
        /// <summary>
        /// A Warning state picks the warning brush; every other state, including Info-like ones,
        /// picks the bad-state brush.
        /// </summary>
        public object TitleBrush => _appResources.TryFindOrDefault<SolidColorBrush>(_findingViewModel.State == Severity.Warning ? "TextWarningStateBrush" : "TextBadStateBrush");
        public string Subtitle => _findingViewModel?.Description;
        public string SelectionText => _findingViewModel?.SubcategoriesSelectionText;
        public ObservableCollection<GridViewColumn> ColumnCollection { get; } = new GridViewColumnCollection();
        /// <summary>
        /// Each read calls GetDetailsForIssueType again, passing true for the second argument when
        /// the flow is not a paid license flow; with no issue type the result is an empty array.
        /// </summary>
        public IEnumerable<SmartScanCellViewModel> IssueDetails => IssueType.AsMaybe()
            .Select(d => SmartScanCellViewModel.GetDetailsForIssueType(d, !_lansazoSmartScanContext.IsPaidLicenseFlow()))
            .ValueOr(Array.Empty<SmartScanCellViewModel>());
        public ListCollectionView ItemsView { get; private set; }
        public List<SortableHeader> SortableHeaders { get; private set; }

        public ICommand SortCommand => GetCommand<object>(nameof(SortCommand), o => ListSortingHelper.SortColumn(ColumnCollection, ItemsView, o as string));
        /// <summary>
        /// ShowGenericResults and ShowVpnUI are exact opposites, so only one of the two layouts is
        /// shown.
        /// </summary>
        public bool ShowGenericResults => IssueType != Spotlight.Common.Interface.Issues.IssueType.UnsecureWifi;

        public bool ShowVpnUI => IssueType == Spotlight.Common.Interface.Issues.IssueType.UnsecureWifi;

        /// <summary>
        /// The three identity assistant texts are Text1, Text2 and Text3 of the first detail cell,
        /// and are empty strings for any other issue type.
        /// </summary>
        public string IdentityAssistantDescription => ShowIdentityAssistantUI ? IssueDetails.First().Text1 : string.Empty;

        public string IdentityAssistantCTADescription => ShowIdentityAssistantUI ? IssueDetails.First().Text2 : string.Empty;


        public string IdentityAssistantEmail => ShowIdentityAssistantUI ? IssueDetails.First().Text3 : string.Empty;

        public bool ShowIdentityAssistantUI => IssueType == Spotlight.Common.Interface.Issues.IssueType.IdentityAssistantInactive;

        protected IssueType? IssueType => _findingViewModel?.IssueType;

        public LansazoSmartScanResultSubCategoriesViewModel(
            ISmartScanResult smartScanResult,
            IMainMenuNotification menuNotification,
            ITelemetryServiceClient telemetry,
            ITranslator translator,
            ILansazoSmartScanContext lansazoSmartScanContext,
            IMessageBox messageBox,
            IAppResources appResources) 
            : base(telemetry, translator)
        {
            _smartScanResult = smartScanResult;
            _menuNotification = menuNotification;
            _lansazoSmartScanContext = lansazoSmartScanContext;
            _messageBox = messageBox;
            _appResources = appResources;
            // The flag is static, so it changes SmartScanCellViewModel for every instance, not
            // just the cells of this page.
            SmartScanCellViewModel.IsLansazo = true;
            LanguageDependentProperties.AddRange(new[] { nameof(Title), nameof(Subtitle) });

        }

        public bool? GlobalIsChecked
        {
            get
            {
                // With three cells of which one is checked, numChecked is 1, which is neither 0
                // nor 3, so the getter returns null for the mixed state.
                var numChecked = IssueDetails.Count(d => d.IsChecked);
                if (numChecked == 0)
                {
                    return false;
                }

                if (numChecked == IssueDetails.Count())
                {
                    return true;
                }

                return null;
            }
            set
            {
                // Raised before the loop so that per-cell change callbacks reaching
                // NotifySelectionChanged return early instead of raising once per cell.
                Interlocked.Increment(ref _cellUpdatingCount);
                try
                {
                    // Setting null, the mixed state, unchecks every cell.
                    IssueDetails.ForEach(d => d.IsChecked = value ?? false);
                }
                finally
                {
                    Interlocked.Decrement(ref _cellUpdatingCount);
                }

                // After the bulk update, SelectionText is raised once and the view is refreshed so
                // the rows show the new check state.
                RaisePropertyChanged(nameof(SelectionText));
                ItemsView.Refresh();
                // A null or false value logs the deselectall event, true logs selectall; the issue
                // type name is part of the event name.
                TelemetryService.ButtonClick(value.GetValueOrDefault() ? $"lansazo_smart_scan_details_{IssueType}_selectall" : $"lansazo_smart_scan_details_{IssueType}_deselectall");

            }
        }


        public void NotifySelectionChanged()
        {
            if (_cellUpdatingCount > 0)
                return;
            RaisePropertyChanged(nameof(SelectionText));
            RaisePropertyChanged(nameof(GlobalIsChecked));
        }

        public ICommand CloseCommand => GetCommand(nameof(CloseCommand), () => {
            _messageBox.Close();
        });

        public void Initialize(IssueType issueType)
        {
            // First throws when no finding has this issue type; the cast yields null when the
            // finding is not an LansazoScanFindingViewModel.
            _findingViewModel = _smartScanResult.AllFindings.First(finding => finding.IssueType == issueType) as Spotlight.UI.ViewModels.ViewModels.SmartScanFindings.LansazoScanFindingViewModel;
            
            // Columns come first, because the collection view and the full property refresh both
            // rely on the chosen finding's column layout being in place.
            InitializeOrUpdateColumns(initSortableHeaders: true);
            InitializeCollectionView();
            RaiseAllPropertiesChanged();
        }

        public override void OnShowView(object? previousViewModel)
        {
            // The same setup runs on every show, so a revisited page rebuilds its columns and rows
            // from the current finding.
            InitializeOrUpdateColumns(initSortableHeaders: true);
            InitializeCollectionView();
            RaiseAllPropertiesChanged();

            base.OnShowView(previousViewModel);
        }

        public override void OnStartHidingView(object? newViewModel)
        {
            // Leaving for any other page than the lansazosmartscan ones flags the smart scan menu
            // entry; moving between those pages does not.
            if (!ViewModel.GetViewModelShortName(newViewModel?.ToString()).ToLower().StartsWith("lansazosmartscan")) //lansazosmartscan*
            {
                _menuNotification.ShowNotification(typeof(SmartScanViewModel));
            }
            
            base.OnStartHidingView(newViewModel);
        }

        private void InitializeCollectionView()
        {
            // The view wraps a new list taken from IssueDetails at this moment, so later changes
            // to the details only appear after this method runs again.
            var source = CollectionViewSource.GetDefaultView(IssueDetails.ToList());

            ItemsView = source as ListCollectionView;
            RaisePropertyChanged(nameof(ItemsView));
        }

        private void InitializeOrUpdateColumns(bool initSortableHeaders = true)
        {
            ColumnCollection.Clear();
            // With no issue type, int.MaxValue cast to IssueType is the lookup key, and any key
            // without definitions yields an empty array and so no columns.
            ColumnDefinition[] colDefinitions = ColumnDefinition.IssueColumnDefinitions.GetValueOrDefault(IssueType ?? (IssueType)int.MaxValue, Array.Empty<ColumnDefinition>());
            if (initSortableHeaders)
            {
                // One header per column definition, in the same order, so header i belongs to
                // column i.
                SortableHeaders = colDefinitions.Select(cd => new SortableHeader
                {
                    Text = Translation.Translate(cd.LocId),
                    PropertyName = cd.SortProp,
                    TextMargin = cd.HeaderMargin,
                    ShowSelectAll = cd.SelectAll,
                }).ToList();
            }
            // Aggregate fills the list in definition order, so lst.Count is the index of the
            // current definition and picks its matching entry in SortableHeaders.
            ColumnCollection.AddRange(colDefinitions.Aggregate(new List<GridViewColumnEx>(), (List<GridViewColumnEx> lst, ColumnDefinition cd) =>
            {
                lst.Add(new GridViewColumnEx
                {
                    HeaderTemplate = (DataTemplate?)System.Windows.Application.Current?.FindResource(cd.HeaderTemplate),
                    CellTemplate = (DataTemplate?)System.Windows.Application.Current?.FindResource(cd.CellTemplate),
                    Header = SortableHeaders[lst.Count],
                    Width = cd.Width,
                    Stretch = cd.Stretch,
                });

                return lst;
            }));
        }
    }
}
