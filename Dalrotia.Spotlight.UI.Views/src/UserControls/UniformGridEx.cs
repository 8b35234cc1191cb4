/*
 * Fills columns from top to bottom and starts a new column when the next cell would run past the
 * bottom. MeasureOverride begins with a single column that holds every visible child. It then adds
 * columns until the rows multiplied by the tallest child fit the available height, and stores the
 * column and row counts. ArrangeOverride uses those counts to split the final size into equal
 * cells and walks the cells down each column. Collapsed children are skipped throughout.
 */
namespace Dalrotia.Spotlight.UI.Views.UserControls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    /// <summary>
    /// Uniform Grid Panel that fills columns from top to bottom and adds columns when the items do not fit vertically
    /// </summary>
    public class UniformGridEx : UniformGrid
    {
        private int _columns;
        private int _rows;

        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(UniformGridEx),
                 new FrameworkPropertyMetadata(Orientation.Vertical, FrameworkPropertyMetadataOptions.AffectsMeasure), IsValidOrientation);

        internal static bool IsValidOrientation(object o)
        {
            Orientation orientation = (Orientation)o;
            return orientation == Orientation.Horizontal || orientation == Orientation.Vertical;
        }

        /// <summary>The orientation.</summary>
        public Orientation Orientation
        {
            get => (Orientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // For example, six visible children 30 high with 100 available: six rows need 180, so
            // two columns of three rows, needing 90, end the loop. The desired size is then twice
            // the widest width by 90.
            _rows = Items().Count();
            _columns = 1;
            var turnColumns = constraint;
            var maxElementSize = MaxElementSize(constraint);

            // The _rows > 1 check stops the loop once one row is left, even if that row still does
            // not fit. With an infinite height the loop never runs.
            while (_rows > 1 && _rows * maxElementSize.Height > turnColumns.Height)
            {
                _columns++;
                // Collapsed children are not counted here, as in the first count: 7 children, with 1
                // collapsed, in 2 columns gives 3 rows.
                _rows = (int)Math.Ceiling(Items().Count() / (double)_columns);

                maxElementSize = MaxElementSize(turnColumns);
            }

            return (new Size(maxElementSize.Width * _columns, maxElementSize.Height * _rows));
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            // These guards keep the division away from zero, e.g. when there are no visible
            // children and Measure stored zero rows.
            var actualColumns = _columns == 0 ? 1 : _columns;
            var actualRows = _rows == 0 ? 1 : _rows;
                
            var elementWidth = arrangeSize.Width / actualColumns;
            var elementHeight = arrangeSize.Height / actualRows;

            var elementRect = new Rect(0, 0, elementWidth, elementHeight);

            var deltaHeight = elementRect.Height;
            // A column wraps once Y comes within one pixel of the bottom. With a height of 90 and
            // three rows, Y runs 30, 60, 90, and 90 is past 89, so the next child goes to the top
            // of the next column.
            var deltaWidth = arrangeSize.Height - 1;

            // FirstColumn, inherited from UniformGrid, shifts the first cell right by that many
            // cells.
            elementRect.X += elementRect.Width * FirstColumn;

            foreach (UIElement child in InternalChildren)
            {
                // Collapsed children are still arranged at the current cell but do not move the
                // position on.
                child.Arrange(elementRect);

                if (child.Visibility != System.Windows.Visibility.Collapsed)
                {
                    elementRect.Y += deltaHeight;
                    if (elementRect.Y >= deltaWidth)
                    {
                        elementRect.X += elementRect.Width;
                        elementRect.Y = 0;
                    }
                }
            }

            return arrangeSize;
        }

        /// <summary>
        /// Every visible child is measured against the full constraint. The widest width and the
        /// tallest height are kept separately, so one cell can fit both even if they come from
        /// different children. With no visible children the result is 0 by 0.
        /// </summary>
        private Size MaxElementSize(Size constraint)
        {
            double height = 0;
            double width = 0;
            var turnColumns = constraint;

            foreach (UIElement child in Items())
            {
                child.Measure(turnColumns);
                var childSize = child.DesiredSize;

                if (width < childSize.Width)
                {
                    width = childSize.Width;
                }

                if (height < childSize.Height)
                {
                    height = childSize.Height;
                }
            }

            return new Size(width, height);
        }

        /// <summary>
        /// Children are yielded lazily, so each call walks InternalChildren again. Hidden children
        /// are counted because they keep their space.
        /// </summary>
        private IEnumerable<UIElement> Items()
        {
            for (var i = 0; i < InternalChildren.Count; i++)
            {
                if (InternalChildren[i].Visibility != System.Windows.Visibility.Collapsed)
                {
                    yield return InternalChildren[i];
                }
            }
        }
    }
}
