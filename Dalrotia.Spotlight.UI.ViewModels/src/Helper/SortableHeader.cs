/*
 * Models the header of a sortable grid column: it names the bound property to sort by and the text
 * to display. It raises PropertyChanged for Ascending and IsSorted, so a bound header refreshes
 * when ListSortingHelper changes them. Text, PropertyName, TextMargin and ShowSelectAll raise no
 * notification, so bindings do not see later changes to them.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    public class SortableHeader : INotifyPropertyChanged
    {
        private bool _ascending;
        private bool _isSorted;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool Ascending
        {
            get { return _ascending; }
            set
            {
                _ascending = value;
                FirePropertyChanged();
            }
        }

        public bool IsSorted
        {
            get { return _isSorted; }
            set {
                _isSorted = value;
                FirePropertyChanged();
            }
        }

        public string PropertyName { get; set; }

        public string Text { get; set; }

        protected void FirePropertyChanged([CallerMemberName]string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public Thickness TextMargin { get; set; }
        public bool ShowSelectAll { get; set; }
    }
}
