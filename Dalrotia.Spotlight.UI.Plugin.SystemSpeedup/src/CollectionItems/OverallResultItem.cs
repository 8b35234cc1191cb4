/*
 * Summary figure for the optimizer results: a value flagged as a size or an item count, with an
 * icon and a translated description. Description falls back to the raw locale id when the
 * translation is null, and it is re-announced on language change.
 */
using Dalrotia.Spotlight.UI.Resources;
using System.ComponentModel;
using System.Windows;

namespace Dalrotia.Spotlight.UI.Plugin.SystemSpeedup.CollectionItems
{
    public class OverallResultItem : INotifyPropertyChanged
    {
        public string DescriptionLocId { private get; set; }
        public string Description => TranslationManager.Instance.Translate(DescriptionLocId) ?? DescriptionLocId;
        public long Value { get; set; }
        public bool IsItemCount => !IsSize;
        public bool IsSize { get; set; }
        public object Icon { get; set; }
        public Thickness IconMargin { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public OverallResultItem()
        {
            TranslationManager.Instance.LanguageChanged += (sender, args) =>
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Description)));
            };
        }
    }
}
