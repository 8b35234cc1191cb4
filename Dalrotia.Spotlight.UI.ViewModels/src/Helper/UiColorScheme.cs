/*
 * Wraps a ColorScheme for display, with a preview image looked up by the resource key "Img" +
 * scheme + "Skin" (null when no WPF Application is running) and a name translated from the key
 * "ColorScheme" + scheme.
 */
using System.Windows;
using Dalrotia.Spotlight.Common.ProductLabel.Base;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Resources;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    public class UiColorScheme : NotifyPropertyChangedBase
    {
        public UiColorScheme(ColorScheme colorScheme, bool isNew = false)
        {
            ColorScheme = colorScheme;
            Image = Application.Current?.FindResource("Img" + colorScheme + "Skin");
            IsNew = isNew;

            // ColorSchemeName is translated on each read, so raising PropertyChanged on a language
            // change makes bindings show the new language.
            TranslationManager.Instance.LanguageChanged += (sender, args) => RaisePropertyChanged(nameof(ColorSchemeName));
        }

        public ColorScheme ColorScheme { get; }
        public object Image { get; }

        public string ColorSchemeName => TranslationManager.Instance.Translate($"ColorScheme{ColorScheme}");

        public bool IsNew { get; }
    }
}
