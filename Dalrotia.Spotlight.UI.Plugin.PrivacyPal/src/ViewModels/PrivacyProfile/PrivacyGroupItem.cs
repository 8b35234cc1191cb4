/*
 * Keeps a category's tri-state check box in step with the privacy items it holds. Setting the
 * group to true or false pushes that value down to every item, while each item that points back to
 * this group through its GroupItem reports its own changes upward through UpdateChecked, which
 * recomputes the group state. Two flags stop these two directions from feeding back into each
 * other. The group title is looked up through the translation manager and refreshed when the
 * language changes.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Dalrotia.Spotlight.UI.Resources;
using Prism.Commands;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.ViewModels.PrivacyProfile
{
    public class PrivacyGroupItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Null is the mixed state, where some items are checked and some are not.
        /// </summary>
        private bool? _isChecked;
        /// <summary>
        /// Set while the setter pushes a value to the items, so their calls back into UpdateChecked
        /// return at once instead of recomputing the group on each item.
        /// </summary>
        private bool _groupUpdate;

        /// <summary>
        /// Set while UpdateChecked assigns IsChecked, so a recomputed state does not raise
        /// CheckedChanged; only a direct set of the group does.
        /// </summary>
        private bool _isUpdatingChecked;

        public PrivacyGroupItem(string category)
        {
            Category = category;
            Items = new ObservableCollection<PrivacyItem>();
            TranslationManager.Instance.LanguageChanged += (sender, args) => { FirePropertyChanged(nameof(CategoryTitle)); };
        }

        public string Category { get; }

        public string CategoryTitle => TranslationManager.Instance.Translate("PPW_" + Category);

        public bool? IsChecked
        {
            get => _isChecked;
            set
            {
                _isChecked = value;
                FirePropertyChanged(nameof(IsChecked));
                // The mixed state is never pushed down, because it has no single value to give the
                // items.
                if (value != null)
                {
                    _groupUpdate = true;
                    foreach (PrivacyItem item in Items)
                    {
                        item.IsChecked = value.Value;
                    }

                    _groupUpdate = false;
                }

                if (!_isUpdatingChecked)
                {
                    CheckedChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// A new command is built on each get. It acts only in the mixed state, where it sets false
        /// and so unchecks all items.
        /// </summary>
        public ICommand CheckCommand =>
            new DelegateCommand(
            () =>
            {
                if (!_isChecked.HasValue)
                {
                    IsChecked = false;
                }
            });

        public ObservableCollection<PrivacyItem> Items { get; set; }

        public event EventHandler CheckedChanged;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Derives the group state from the items, for example true when 3 of 3 are checked, null
        /// when 2 of 3 are, and false when none are. An empty list counts as 0 of 0 and yields
        /// true.
        /// </summary>
        public void UpdateChecked()
        {
            if (_groupUpdate)
            {
                return;
            }

            _isUpdatingChecked = true;
            int checkedItems = Items.Count(item => item.IsChecked);
            if (checkedItems == Items.Count)
            {
                IsChecked = true;
            }
            else if (checkedItems > 0)
            {
                IsChecked = null;
            }
            else
            {
                IsChecked = false;
            }

            _isUpdatingChecked = false;
        }

        protected virtual void FirePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
