/*
 * Preset choice whose caption is translated from CaptionLocId and refreshed on language change.
 * AutomationId is that id prefixed with "AID_".
 */
using Dalrotia.Spotlight.UI.Resources;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.CollectionItems
{
    public enum Preset
    {
        Recommended,
        SelectAll,
        LatestChanges
    }

    public class PresetItem : INotifyPropertyChanged
    {
        public Preset Preset { get; set; }

        public string AutomationId { get; set; }

        public string CaptionLocId { get; set; }
        public string Caption => TranslationManager.Instance.Translate(CaptionLocId);

        public event PropertyChangedEventHandler PropertyChanged;

        public PresetItem(Preset preset, string locId)
        {
            this.Preset = preset;
            this.CaptionLocId = locId;
            this.AutomationId = "AID_" + locId;
            TranslationManager.Instance.LanguageChanged += (sender, args) =>
            {
                FirePropertyChanged(nameof(Caption));
            };
        }

        /// <summary>
        /// Two items are equal when their Preset values match, whatever their captions.
        /// </summary>
        public override bool Equals(object obj)
        {
            var item = obj as PresetItem;
            return item != null && item.Preset == Preset;
        }

        /// <summary>
        /// Every instance returns the same hash, so equal presets always share a bucket and hashed
        /// lookups are decided by Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return 1;
        }

        private void FirePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
