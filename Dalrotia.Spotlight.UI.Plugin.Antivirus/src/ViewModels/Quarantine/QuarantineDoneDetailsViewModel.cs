/*
 * Shows the detail list for a finished quarantine restore: the restore counts and the restored
 * items are handed in from outside, and each time the page is shown it rebuilds its grid columns
 * and wraps the items in a collection view. Hiding the page drops the view and the columns again,
 * so every show starts from an empty column set. The back command clears the handed-in data and
 * returns to the quarantine list page through the shared quarantine proxy. The breadcrumb trail is
 * built once, in the constructor.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Scanner;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using DryIocAttributes;
using System.ComponentModel.Composition;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Quarantine
{
    /// <summary>
    /// Detail page reached from the restore report page, which sets Items and RestoreResult before
    /// making it active.
    /// </summary>
    [Export]
    public class QuarantineDoneDetailsViewModel : QuarantineListViewModelBase
    {
        /// <summary>
        /// Assigned from outside before the page is shown; OnShowView reads it to build ItemsView.
        /// </summary>
        public List<RestoredQuarantineItem> Items { get; set; }

        public RestoreResultArgs RestoreResult { get; set; }

        /// <summary>
        /// Both counters read RestoreResult directly, so they throw if it is still null, for
        /// example after BackCommand has cleared it.
        /// </summary>
        public int CountRestoredToSource => RestoreResult.RestoredToSource;
        public int CountRestoredToDefault => RestoreResult.RestoredToDefault;

        public string RestoredText
        {
            get
            {
                // The summary uses the combined total: 2 restored to source plus 1 to default
                // gives 3 and the plural text formatted with 3, exactly 1 gives the singular text,
                // and 0 gives an empty string.
                var count = CountRestoredToSource + CountRestoredToDefault;
                if (count > 0)
                {
                    return count == 1
                        ? Translation.Translate("AvQuarantineRestoredDetail1")
                        : string.Format(Translation.Translate("AvQuarantineRestoredDetailMore"), count);
                }

                return string.Empty;
            }
        }

        public ICommand BackCommand => GetCommand("BackCommand", () =>
        {
            // Clearing both references before navigating means the next visit shows only what the
            // report page hands over again.
            Items = null;
            RestoreResult = null;
            QuarantineViewModel?.SetActivePage<QuarantineListViewModel>();
        });

        public QuarantineDoneDetailsViewModel(ITelemetryServiceClient telemetryService, ITranslationManager translationManager, QuarantineProxyViewModel quarantineProxyViewModel, IProduct product)
            : base(telemetryService, translationManager, quarantineProxyViewModel, product)
        {
			// Builds the breadcrumbs from the proxy passed to the base constructor, so the trail
			// is fixed for the lifetime of this instance.
			InitBreadCrumbNavigation();
        }

        protected override void InitializeColumns()
        {
            // The name column is added before the base columns and the action column after them,
            // so the grid reads name, base columns, action; with no running Application the
            // templates stay null.
            ColumnCollection.Add(new GridViewColumn()
            {
                Width = 36,
                CellTemplate = (DataTemplate)Application.Current?.FindResource("NameWithInfoTemplate"),
                HeaderTemplate = (DataTemplate)Application.Current?.FindResource("TextHeader"),
                Header = new SortableHeader { Text = Translation.Translate("AvQuarantineDetectedAs"), PropertyName = "Name", TextMargin = new Thickness(18, 0, 0, 0) }
            });


            base.InitializeColumns();

            ColumnCollection.Add(new GridViewColumn()
            {
                Width = 16,
                CellTemplate = (DataTemplate)Application.Current?.FindResource("ActionTemplate"),
                HeaderTemplate = (DataTemplate)Application.Current?.FindResource("TextHeader"),
                Header = new SortableHeader { Text = Translation.Translate("AvQuarantineAction"), TextMargin = new Thickness(18, 0, 0, 0) }
            });
        }

        private void InitBreadCrumbNavigation()
        {
            BreadCrumbItems = new List<BreadCrumbItem>
            {
                new BreadCrumbItem(null)
                {
                    // The top Security crumb can be clicked only when the product does not use the
                    // MenuV2 main menu style.
                    CanNavigateTo = Product.MainMenuStyle != MainMenuStyle.MenuV2,
                    LocId = "MainMenuSecurity",
                    ViewKey = QuarantineViewModel?.ParentDefaultViewKey
                },
                new BreadCrumbItem(null)
                {
                    CanNavigateTo = true,
                    LocId = "AvQuarantineListTitle",
                    ViewKey = "QuarantineList",
                    ProxyVm = QuarantineViewModel
                },
                new BreadCrumbItem(null)
                {
                    CanNavigateTo = true,
                    LocId = "AvQuarantineReport",
                    ViewKey = "QuarantineDone",
                    ProxyVm = QuarantineViewModel
                },
                new BreadCrumbItem(null)
                {
                    CanNavigateTo = false,
                    LocId = "AvQuarantineReportDetails"
                }
            };
        }

        public override void OnShowView(object previousViewModel)
        {
            // InitializeColumns only appends, so the collection is cleared first; otherwise each
            // show would duplicate every column.
            ColumnCollection.Clear();
            InitializeColumns();

            // Takes the default view of the current Items list; a List gives a ListCollectionView,
            // and the property change is raised by hand so bindings pick up the new view.
            ItemsView = CollectionViewSource.GetDefaultView(Items) as ListCollectionView;
            RaisePropertyChanged("ItemsView");

            base.OnShowView(previousViewModel);
        }

        public override void OnStartHidingView(object newViewModel)
        {
            // The view and columns are dropped on hide and rebuilt by the next OnShowView.
            ItemsView = null;
            ColumnCollection.Clear();
            base.OnStartHidingView(newViewModel);
        }

    }
}
