/*
 * List view for the software updater's apps. It exposes two bindable flags and resizes its grid
 * columns to fill the available width whenever its size changes. It also scrolls back to the first
 * item when a binding target updates.
 */
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.UI.Styles.Controls;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Views
{
    public partial class AppList : ListView
    {
        /// <summary>
        /// Both flags are plain dependency properties with no change callbacks;
        /// AreCheckboxesCollapsed defaults to true and HasUpdatingApps to false.
        /// </summary>
        public static readonly DependencyProperty AreCheckboxesCollapsedProperty =
            DependencyProperty.Register("AreCheckboxesCollapsed", typeof(bool), typeof(AppList), new PropertyMetadata(true));

        public static readonly DependencyProperty HasUpdatingAppsProperty =
            DependencyProperty.Register("HasUpdatingApps", typeof(bool), typeof(AppList), new PropertyMetadata(false));

        public AppList()
        {
            InitializeComponent();
        }

        public bool AreCheckboxesCollapsed
        {
            get { return (bool)GetValue(AreCheckboxesCollapsedProperty); }
            set { SetValue(AreCheckboxesCollapsedProperty, value); }
        }

        public bool HasUpdatingApps
        {
            get { return (bool)GetValue(HasUpdatingAppsProperty); }
            set { SetValue(HasUpdatingAppsProperty, value); }
        }

        private void ListView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var listView = sender as ListView;
            if (listView == null)
            {
                return;
            }

            var gridView = listView.View as GridView;
            if (gridView == null)
            {
                return;
            }

            // This is the width left after reserving a vertical scroll bar and subtracting each
            // fixed column. For example, with ActualWidth 600, a 17-wide scroll bar and fixed
            // columns of 100 and 83, 400 remains, so two stretch columns get 200 each.
            var workingWidth = ActualWidth - SystemParameters.VerticalScrollBarWidth;
            var columnsWithoutFixedSize = 0;
            foreach (var item in gridView.Columns)
            {
                var column = item as GridViewColumnEx;
                // Only GridViewColumnEx columns with Stretch set count as flexible; plain
                // GridViewColumn entries are treated as fixed.
                if (column?.Stretch ?? false)
                {
                    columnsWithoutFixedSize++;
                    continue;
                }

                workingWidth -= item.ActualWidth;
            }

            // With no flexible column, the leftover width is split evenly across all columns, and
            // any exception raised while doing so is swallowed.
            if (columnsWithoutFixedSize < 1)
            {
                try
                {
                    var colWidth = workingWidth / gridView.Columns.Count;
                    gridView.Columns.ForEach(col =>
                    {
                        col.Width = colWidth;
                    });
                }
                catch (Exception)
                {
                }
            }
            else
            {
                var colWidth = workingWidth / columnsWithoutFixedSize;
                gridView.Columns
                    .OfType<GridViewColumnEx>()
                    .Where(col => col.Stretch)
                    .ForEach(col =>
                    {
                        col.Width = colWidth;
                    });
            }
        }

        private void ListView_OnTargetUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            // Guarded because an empty list has no first item to scroll to.
            if (Items.Count > 0)
            {
                ScrollIntoView(Items[0]);
            }
        }
    }
}
