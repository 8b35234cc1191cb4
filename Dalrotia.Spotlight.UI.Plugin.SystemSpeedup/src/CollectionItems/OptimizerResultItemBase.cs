/*
 * Base for single optimizer result entries with an id, a name and a two-state check box. Assigning
 * IsChecked raises PropertyChanged.
 */
using System.ComponentModel;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.CollectionItems
{
    public abstract class OptimizerResultItemBase : INotifyPropertyChanged
    {
        private bool _isChecked;

        public long Id { get; set; }

        public string Name { get; set; }

        public bool IsChecked
        {
            get { return _isChecked; }
            set { _isChecked = value; FirePropertyChanged(); }
        }

        public bool HideCheckbox { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Changes the stored state without raising PropertyChanged, so bound views keep the old
        /// value until a notification is raised some other way.
        /// </summary>
        public void SetCheckedNoUiUpdate(bool value)
        {
            _isChecked = value;
        }

        /// <summary>
        /// Updates UI
        /// </summary>
        /// <param name="propertyName"></param>
        protected virtual void FirePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
