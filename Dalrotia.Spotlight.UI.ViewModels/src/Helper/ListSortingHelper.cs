/*
 * Sorts a WPF ListCollectionView by one property when a column header is chosen, and keeps the
 * SortableHeader objects of the grid columns in step so each header can show whether it is sorted
 * and in which direction. Choosing the property that already holds the first sort description
 * flips its direction. Choosing any other property replaces the whole sort with an ascending one
 * on that property.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    public static class ListSortingHelper
    {
        public static void SortColumn(ObservableCollection<GridViewColumn> columnCollection,
            ListCollectionView itemsView, string propertyName)
        {
            // Without a view nothing changes, not even the header flags.
            if (itemsView == null)
            {
                return;
            }

            if (itemsView.SortDescriptions.Count > 0)
            {
                // Only the first sort description is compared; if the view is sorted on "Name"
                // ascending and "Name" is chosen again, the header flag flips and the view is
                // re-sorted descending.
                if (itemsView.SortDescriptions[0].PropertyName == propertyName)
                {
                    foreach (var column in columnCollection)
                    {
                        if (column.Header is SortableHeader header)
                        {
                            if (header.PropertyName == propertyName)
                            {
                                header.Ascending = !header.Ascending;
                                break;
                            }
                        }
                    }

                    ListSortDirection sortDir =
                        itemsView.SortDescriptions[0].Direction == ListSortDirection.Ascending
                            ? ListSortDirection.Descending
                            : ListSortDirection.Ascending;
                    itemsView.SortDescriptions.Clear();
                    itemsView.SortDescriptions.Add(new SortDescription(propertyName, sortDir));

                    return;
                }
            }

            // Every sortable header goes back to ascending and only the one whose PropertyName
            // matches is marked sorted, so the previously sorted column loses its marker.
            foreach (var column in columnCollection)
            {
                if (column.Header is SortableHeader header)
                {
                    header.Ascending = true;
                    header.IsSorted = header.PropertyName == propertyName;
                }
            }

            itemsView.SortDescriptions.Clear();
            itemsView.SortDescriptions.Add(new SortDescription(propertyName, ListSortDirection.Ascending));
        }
    }
}
