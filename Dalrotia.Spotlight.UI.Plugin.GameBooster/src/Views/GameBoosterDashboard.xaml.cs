/*
 * Code-behind for the games dashboard. A single GamesList control switches between a tile layout
 * and a list layout by swapping its view and styles. In list mode, its SizeChanged handler shares
 * the free width among the grid columns. A resize that arrives while the list is in tile layout is
 * noted, and the width pass is run again the next time the list layout is chosen.
 */
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using DryIocAttributes;
using Dalrotia.Spotlight.UI.Plugin.GameBooster.ViewModels;
using Dalrotia.Spotlight.UI.Styles.Controls;
using System.Linq;
using System.Windows.Controls;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Application = System.Windows.Application;

namespace Dalrotia.Spotlight.UI.Plugin.GameBooster.Views
{
    [ExportEx]
    public partial class GameBoosterDashboard
    {
        /// <summary>
        /// Set when a resize happened while GamesList had no GridView, so column widths still need
        /// to be worked out.
        /// </summary>
        private bool _postponedResizeAdjustments;
        /// <summary>
        /// Set to true once the list button has been clicked. It is never reset to false.
        /// </summary>
        private bool _listViewShown;

        public GameBoosterDashboard(GameBoosterDashboardViewModel dataContext)
        {
            DataContext = dataContext;
            InitializeComponent();
            // The view mode at construction only picks the starting layout. The buttons switch it
            // afterwards.
            if (dataContext.ViewMode == GameListViewMode.Tile)
                SetTileView();
            else
                SetListView();
        }

        [SuppressMessage("Major Bug", "S2259:Null pointers should not be dereferenced", Justification = "Already null checked")]
        private void ListView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // This handler is also called directly with null event args, so it reads only the
            // sender.
            if (!(sender is ListView listView)) return;

            // In tile layout there are no columns to size, so the work is deferred until list
            // layout is chosen.
            if (!(listView.View is GridView gridView))
            {
                _postponedResizeAdjustments = true;
                return;
            }

            // Example: 800 wide minus a 17 wide scrollbar gives 783. Subtracting fixed columns of
            // 100 and 83 leaves 600, so two stretch columns get 300 each.
            var workingWidth = listView.ActualWidth - SystemParameters.VerticalScrollBarWidth; // take into account vertical scrollbar
            var autoStretchColsCount = 0;

            foreach (var gridViewColumn in gridView.Columns)
            {
                // Only GridViewColumnEx columns with Stretch set share the leftover width. Every
                // other column keeps its width, and that width is taken out of the remainder.
                if (gridViewColumn is GridViewColumnEx column && column.Stretch)
                    autoStretchColsCount++;
                else
                    workingWidth -= gridViewColumn.ActualWidth;
            }

            // set the width to all the columns if none has Stretch property
            if (autoStretchColsCount < 1)
            {
                // Any exception thrown while these widths are set is swallowed.
                try
                {
                    var colWidth = workingWidth / gridView.Columns.Count;
                    gridView.Columns.ForEach(col => col.Width = colWidth);
                }
                catch
                {
                    // ignore when binding will override the column widths later
                }
            }
            else // calculate the width for the marked ones
            {
                // autoStretchColsCount is at least 1 here, so this division is never by zero.
                var colWidth = workingWidth / autoStretchColsCount;
                gridView.Columns.OfType<GridViewColumnEx>().Where(col => col.Stretch).ForEach(col => col.Width = colWidth);
            }
        }

        private void BtnListView_OnClick(object sender, RoutedEventArgs e)
        {
            SetListView();
            _listViewShown = true;
            // Since _listViewShown was just set, this test comes down to whether a resize was
            // deferred.
            if (_postponedResizeAdjustments && _listViewShown)
            {
                // Runs the deferred width pass by hand, with GamesList now holding the list
                // GridView.
                ListView_SizeChanged(GamesList, null);
                _postponedResizeAdjustments = false;
            }
        }

        private void BtnTileView_OnClick(object sender, RoutedEventArgs e)
        {
            SetTileView();
        }

        private void SetTileView()
        {
            GamesList.View = (ViewBase)FindResource("GamesTileView");
            GamesList.ItemContainerStyle = (Style)FindResource("TileViewContainerStyle");
            // PlainViewStyle is looked up in application resources. The two other resources are
            // looked up from this control.
            GamesList.Style = (Style)Application.Current?.FindResource("PlainViewStyle");
        }

        private void SetListView()
        {
            GamesList.View = (ViewBase)FindResource("GamesListView");
            GamesList.ItemContainerStyle = (Style)FindResource("GamesListViewItemContainerStyle");
            // Clearing Style brings back the default ListView style for the list layout.
            GamesList.Style = null;
        }
    }
}
