/*
 * Optimizer results view for the main categories, with layout that depends on its size. On each
 * size change it places the button panel, either centered or right-aligned clear of sizeControl.
 * It then walks the tree-view headers of every item and stretches their second grid column to the
 * width of the categories list. It also redirects mouse-wheel input to the outer ScrollViewer.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.ViewModels.Optimizer;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.Views.Optimizer
{
    [Export]
    public partial class OptimizerResultMainCategories : UserControl
    {
        public OptimizerResultMainCategories(OptimizerResultMainCategoriesViewModel viewModel)
        {
            DataContext = viewModel;
            InitializeComponent();
        }

        /// <summary>
        /// Buttons are positioned before the column widths are adjusted. Any exception, for example
        /// from GetChild receiving a container that has not been generated yet, is swallowed so a
        /// resize never throws out of the handler.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs args)
        {
            try
            {
                PositionButtons();
                AdjustTextMargins();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// For each item, finds the TreeView inside its container and resizes the header grid of
        /// every tree item in it.
        /// </summary>
        private void AdjustTextMargins()
        {
            for (var i = 0; i < ItemsControl.Items.Count; i++)
            {
                // Each container's first visual child must be a Grid holding an element named
                // "TreeView". A container that does not match is skipped.
                if (!(VisualTreeHelper.GetChild(ItemsControl.ItemContainerGenerator.ContainerFromIndex(i), 0) is Grid uiElement) ||
                    !(uiElement.FindName("TreeView") is TreeView treeView))
                {
                    continue;
                }

                for (var j = 0; j < treeView.Items.Count; j++)
                {
                    // The same pattern applies one level down: the tree item's first child Grid
                    // must contain a header presenter named "PART_Header".
                    if (!(VisualTreeHelper.GetChild(treeView.ItemContainerGenerator.ContainerFromIndex(j), 0) is Grid treeGrid) ||
                        !(treeGrid.FindName("PART_Header") is ContentPresenter parent))
                    {
                        continue;
                    }

                    // The presenter's first visual child Grid is the row whose columns get
                    // resized.
                    if (VisualTreeHelper.GetChild(parent, 0) is Grid grid)
                    {
                        ResizeGridColumns(grid);
                    }
                }
            }
        }

        /// <summary>
        /// Gives column 1 whatever width is left in the categories list after every other column
        /// and a further 20 units. For example, a 500-wide list with other columns of 100 and 80
        /// gives 500 - 180 - 20 = 300.
        /// </summary>
        private void ResizeGridColumns(Grid grid)
        {
            // With fewer than two columns there is no column 1 to stretch.
            if (grid.ColumnDefinitions.Count < 2)
            {
                return;
            }

            double totalFixedWidth = 0;
            for (var i = 0; i < grid.ColumnDefinitions.Count; i++)
            {
                if (i != 1)
                {
                    totalFixedWidth += grid.ColumnDefinitions[i].ActualWidth;
                }
            }

            grid.ColumnDefinitions[1].Width = new GridLength(CategoriesList.ActualWidth - totalFixedWidth - 20);
        }

        private void PositionButtons()
        {
            // The free space on each side of a centered button panel. For example, a control 800
            // wide with no margins and a 200-wide panel gives (800 - 200) / 2 = 300.
            var primeElement = (ActualWidth - Margin.Left - Margin.Right - pnlButtons.ActualWidth) / 2;
            // If sizeControl's width plus 60 exceeds that space, the panel is right-aligned with a
            // right margin of that sum. For example, a 250-wide sizeControl gives 310 > 300, so
            // the margin is 310.
            if (sizeControl.ActualWidth + 60 > primeElement)
            {
                pnlButtons.HorizontalAlignment = HorizontalAlignment.Right;
                pnlButtons.Margin = new Thickness(0, 0, sizeControl.ActualWidth + 60, 0);
            }
            else
            {
                pnlButtons.HorizontalAlignment = HorizontalAlignment.Center;
                pnlButtons.Margin = new Thickness(0, 0, 0, 0);
            }
        }

        /// <summary>
        /// Marks the preview wheel event handled and re-raises it on ScrollViewer as a bubbling
        /// MouseWheelEvent. The outer viewer therefore scrolls, not the element under the pointer.
        /// </summary>
        private void UIElement_OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // An event that another element has already handled is left alone.
            if (e.Handled)
            {
                return;
            }

            // The copy keeps the original device, timestamp and delta, and uses the sender as its
            // source.
            e.Handled = true;
            var eventArg =
                new MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta) {
                    RoutedEvent = MouseWheelEvent, Source = sender
                };
            ScrollViewer.RaiseEvent(eventArg);
        }
    }
}
