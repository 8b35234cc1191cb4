using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Security;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Quarantine
{
    /// <summary>
    /// Common part of the quarantine list pages: the proxy they live in, their breadcrumb, the
    /// list of items and its columns. Subclasses put their own columns before and after the item
    /// name and path columns added here.
    /// </summary>
    public abstract class QuarantineListViewModelBase : SecurityViewModelBase
    {
        protected QuarantineListViewModelBase(ITelemetryServiceClient telemetryService, ITranslationManager translationManager,
            QuarantineProxyViewModel quarantineProxyViewModel, IProduct product)
            : base(telemetryService, translationManager, product)
        {
            QuarantineViewModel = quarantineProxyViewModel;
        }

        public List<BreadCrumbItem> BreadCrumbItems { get; protected set; }

        /// <summary>
        /// Breadcrumbs navigate within the security area the quarantine proxy belongs to.
        /// </summary>
        public object BreadCrumbProxyViewModel => QuarantineViewModel?.ParentViewModel;

        public ObservableCollection<GridViewColumn> ColumnCollection { get; } = new ObservableCollection<GridViewColumn>();

        public ListCollectionView ItemsView { get; set; }

        protected QuarantineProxyViewModel QuarantineViewModel { get; }

        /// <summary>
        /// The file name and the path of each item.
        /// </summary>
        protected virtual void InitializeColumns()
        {
            ColumnCollection.Add(new GridViewColumn
            {
                Width = 24,
                CellTemplate = Application.Current?.FindResource("Text1CellTemplate") as DataTemplate,
                HeaderTemplate = Application.Current?.FindResource("TextHeader") as DataTemplate,
                Header = new SortableHeader
                {
                    Text = Translation.Translate("AvQuarantineItemName"),
                    PropertyName = nameof(QuarantineItemBase.Text1),
                    TextMargin = new Thickness(18, 0, 0, 0)
                }
            });

            ColumnCollection.Add(new GridViewColumn
            {
                Width = 24,
                CellTemplate = Application.Current?.FindResource("Text2CellTemplate") as DataTemplate,
                HeaderTemplate = Application.Current?.FindResource("TextHeader") as DataTemplate,
                Header = new SortableHeader
                {
                    Text = Translation.Translate("AvQuarantineFilePath"),
                    PropertyName = nameof(QuarantineItemBase.Text2),
                    TextMargin = new Thickness(18, 0, 0, 0)
                }
            });
        }
    }
}
