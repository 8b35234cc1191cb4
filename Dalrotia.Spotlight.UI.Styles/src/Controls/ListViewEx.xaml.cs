/*
 * The Columns property holds template columns whose widths are percentages. UpdateColumns copies
 * them into the GridView as GridViewColumnEx instances sized in pixels, and runs whenever the
 * collection is replaced or changes. UpdateColumnWidths fills in unsized columns and shares the
 * leftover width among stretching columns; it runs after each rebuild and on each resize. The
 * _gridResize flag lets a column tell those programmatic changes from any other change.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using GridView = System.Windows.Controls.GridView;
using GridViewColumn = System.Windows.Controls.GridViewColumn;
using GridViewColumnCollection = System.Windows.Controls.GridViewColumnCollection;


namespace Dalrotia.Spotlight.UI.Styles.Controls
{
	/// <summary>
	/// Interaction logic for ListViewEx.xaml
	/// </summary>
	public partial class ListViewEx
	{
		public ListViewEx()
		{
			InitializeComponent();
		}

		public ObservableCollection<GridViewColumn> Columns
		{
			get { return (ObservableCollection<GridViewColumn>)GetValue(ColumnsProperty); }
			set { SetValue(ColumnsProperty, value); }
		}
		public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register(nameof(Columns), typeof(ObservableCollection<GridViewColumn>), typeof(ListViewEx), new PropertyMetadata(null, ColumnsCollectionChanged));

		/// <summary>
		/// The width of the ListView that should correspond to 100% on the column widths
		/// </summary>
		public double BaseWidth
		{
			get { return (double)GetValue(BaseWidthProperty); }
			set { SetValue(BaseWidthProperty, value); }
		}
		public static readonly DependencyProperty BaseWidthProperty = DependencyProperty.Register(nameof(BaseWidth), typeof(double), typeof(ListViewEx), new PropertyMetadata(0d));

		private static void ColumnsCollectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			// The old collection loses its handler, the new one gets it, and the grid is rebuilt.
			if (d is ListViewEx listView)
			{
				if (e.OldValue is ObservableCollection<GridViewColumn> oldColumns)
					oldColumns.CollectionChanged -= listView.Columns_CollectionChanged;
				if (e.NewValue is ObservableCollection<GridViewColumn> newColumns)
					newColumns.CollectionChanged += listView.Columns_CollectionChanged;
				listView.UpdateColumns();
			}
		}

		private void Columns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			UpdateColumns();
		}

		private void HeaderGripper_OnDragDelta(object sender, DragDeltaEventArgs e)
		{
			var gripperParent = (sender as FrameworkElement)?.Parent as FrameworkElement;
			var header = gripperParent?.TemplatedParent as GridViewColumnHeader;

			if (!(header?.Parent is GridViewHeaderRowPresenter headerRowPresenter))
				return;

			// Only a column whose header matches the first column's header sees no earlier
			// columns, so it gets a minimum of 150; all others get 100.
			var minWidth = headerRowPresenter.Columns.TakeWhile(column => column.Header != header.Content).Count() == 0 ? 150 : 100;

			// A drag from 160 with a change of -20 gives 140, which is refused for the first
			// column but allowed for the others; marking the event handled is how the shrink is
			// refused.
			if (gripperParent.ActualWidth + e.HorizontalChange < minWidth)
			{
				e.Handled = true;
			}
		}

		/// <summary>
		/// When the grid and template column counts differ, the grid has not been built yet, so it
		/// is rebuilt instead of resized; UpdateColumnWidths indexes both lists in step.
		/// </summary>
		private void OnSizeChanged(object sender, SizeChangedEventArgs e)
		{
			//Update the columns collection when the list view is created
			if (GridView.Columns.Count != (Columns?.Count ?? 0))
			{
				UpdateColumns();
				return;
			}

			UpdateColumnWidths(e.NewSize.Width);
		}

		private void UpdateColumns()
		{
			var gridColumns = GridView.Columns;
			var columns = Columns;

			if (columns == null)
			{
				gridColumns.Clear();
				return;
			}

			// Widths are percentages of BaseWidth less the scrollbar. A BaseWidth of 519 gives a
			// factor of 5, so 30 becomes 150 pixels. At 1 or below, the factor is 0 and
			// UpdateColumnWidths sizes the columns from the actual width instead.
			var width = BaseWidth > 1 ? (BaseWidth - VerticalScrollbarWidth) / 100 : 0;
			gridColumns.Clear();
			foreach (var column in columns)
			{
				var gridColumn = new GridViewColumnEx
				{
					Stretch = column is GridViewColumnEx columnEx && columnEx.Stretch,
					HeaderTemplate = column.HeaderTemplate,
					HeaderTemplateSelector = column.HeaderTemplateSelector,
					Width = column.Width * width,
					CellTemplate = column.CellTemplate,
					CellTemplateSelector = column.CellTemplateSelector,
					DisplayMemberBinding = column.DisplayMemberBinding,
					Header = column.Header,
					HeaderStringFormat = column.HeaderStringFormat,
				};

				((INotifyPropertyChanged)gridColumn).PropertyChanged += (o, eventArgs) =>
				{
					// Any property change made outside UpdateColumnWidths turns stretching off, so
					// a later resize keeps that width.
					if (!_gridResize && gridColumn.Stretch)
					{
						gridColumn.Stretch = false;
					}
				};

				gridColumns.Add(gridColumn);
			}

			UpdateColumnWidths(ActualWidth);
		}

		private bool _gridResize;
		private const double VerticalScrollbarWidth = 19d;

		private void UpdateColumnWidths(double containerWidth)
		{
			if (containerWidth < 1 || Columns == null)
			{
				return;
			}

			// The flag is raised for the whole pass and cleared in finally even on an exception.
			_gridResize = true;

			try
			{
				var stretchingColumns = new System.Collections.Generic.List<GridViewColumn>();

				double nonStretchingColumnsWidth = 0;
				var gridWidth = containerWidth - VerticalScrollbarWidth;
				GridViewColumnCollection gridColumns = GridView.Columns;
				ObservableCollection<GridViewColumn> columns = Columns;

				for (int i = 0; i < columns.Count; i++)
				{
					// A column still at width 0 takes its percentage of the grid width: 25 of 600
					// gives 150.
					if (gridColumns[i].Width < 1)
					{
						// ReSharper disable once PossibleLossOfFraction
						gridColumns[i].Width = (columns[i].Width * gridWidth) / 100;
					}

					if (gridColumns[i] is GridViewColumnEx columnEx && columnEx.Stretch)
					{
						//We wait until we determine there are stretching columns 
						//That way there's no issue for columns going off screen to the right
						stretchingColumns.Add(gridColumns[i]);
					}
					else
					{
						nonStretchingColumnsWidth += gridColumns[i].ActualWidth;
					}
				}

				// With a container of 619 the grid width is 600; if 300 goes to other columns, two
				// stretching columns get 150 each, and with none the loop does nothing.
				var newWidth = (gridWidth - nonStretchingColumnsWidth) / stretchingColumns.Count;
				foreach (var column in stretchingColumns)
				{
					column.Width = newWidth;
				}
			}
			finally
			{
				_gridResize = false;
			}
		}
	}
}
