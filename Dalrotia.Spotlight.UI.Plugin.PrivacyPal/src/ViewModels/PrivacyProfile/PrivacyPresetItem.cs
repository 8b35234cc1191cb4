/*
 * Describes one selectable privacy preset: a PrivacyLevel, an automation id and a caption. The
 * caption is translated from CaptionLocId each time it is read, and a language change raises
 * PropertyChanged for Caption so bound text refreshes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using Dalrotia.Spotlight.UI.Resources;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.ViewModels.PrivacyProfile
{
    public class PrivacyPresetItem : INotifyPropertyChanged
    {
        public string AutomationId { get; set; }

        public string CaptionLocId { get; set; }
        public string Caption => TranslationManager.Instance.Translate(CaptionLocId);
        public PrivacyLevel Level { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public PrivacyPresetItem()
        {
            TranslationManager.Instance.LanguageChanged += (sender, args) =>
        {
            FirePropertyChanged(nameof(Caption));
        };
        }

        private void FirePropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
