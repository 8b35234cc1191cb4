/*
 * Models one privacy option with a check state, a category and translatable title and description
 * texts. A change to the check state is first reported to the owning group so its tri-state box is
 * recomputed, then announced to bindings and to CheckedChanged listeners. Title and Description
 * are translated on each read and are raised again when the language changes.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Dalrotia.Spotlight.UI.Resources;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.ViewModels.PrivacyProfile
{
    public class PrivacyItem : INotifyPropertyChanged
    {
        private bool _isChecked;

        public PrivacyItem()
        {
            TranslationManager.Instance.LanguageChanged += (sender, args) =>
            {
                FirePropertyChanged(nameof(Title));
                FirePropertyChanged(nameof(Description));
            };
        }

        public string Id { get; set; }

        public string Category { get; set; }

        public bool IsChecked
        {
            get => _isChecked;
            set
            {
                // The group is updated before this item raises its own notifications, so listeners
                // reacting to CheckedChanged already see the recomputed group state.
                _isChecked = value;
                GroupItem?.UpdateChecked();
                FirePropertyChanged();
                CheckedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public string TitleId { get; set; }

        public string DescriptionId { get; set; }

        /// <summary>
        /// Null when no TitleId is set, rather than a translation of a missing key.
        /// </summary>
        public string Title => TitleId != null ? TranslationManager.Instance.Translate(TitleId) : null;

        public string Description => DescriptionId != null ? TranslationManager.Instance.Translate(DescriptionId) : null;

        public PrivacyGroupItem GroupItem { get; set; }

        public event EventHandler CheckedChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void FirePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
