/*
 * Backs the language and color-scheme pickers by wrapping the translation manager's languages and
 * the selector's color schemes in bindable lists. Each property setter writes the user's choice
 * straight through to its service. The constructor fills ColorSchemes before it looks up the
 * active scheme, because that lookup searches the list. It also subscribes to the language change
 * feed, so a language switched elsewhere re-syncs Language through OnLanguageChanged. OnShowView
 * re-reads the current language each time the page is shown, so the picker reflects changes made
 * while it was hidden.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.UI.Resources.ColorScheme;
using Dalrotia.Spotlight.UI.ViewModels.Helper;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Resources;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Settings
{
    [Export]
    public class LanguageAndAppearanceSettingsViewModel : ViewModel
    {
        private readonly IColorSchemeSelector _colorScheme;
        private readonly ITranslationManager _translationManager;
        private Language _language;
        private UiColorScheme _selectedColorScheme;

        public LanguageAndAppearanceSettingsViewModel(IColorSchemeSelector colorScheme, ITelemetryServiceClient telemetry,
            ITranslationManager translationManager) : base(telemetry, translationManager, null)
        {
            _translationManager = translationManager;
            _colorScheme = colorScheme;
            // Must run before GetActiveScheme, which searches this list.
            ColorSchemes = GetAvailableSchemes();
            // Assigning through the property rather than the field also runs the setter's
            // write-back to the selector when SetProperty reports a change.
            SelectedColorScheme = GetActiveScheme();
            Languages = GetAvailableLanguages();
            // The subscription is handed to RegisterDisposable so that it is released together
            // with this view model.
            RegisterDisposable(Translation.LanguageChangeFeed.Subscribe(_ => OnLanguageChanged()));
        }

        public override void OnShowView(object previousViewModel)
        {
            // FirstOrDefault can yield null when no entry matches, and the Language setter ignores
            // null, so the previous selection stays.
            Language = Languages.FirstOrDefault(l => l.IetfLanguageTag == Translation.CurrentLanguage.IetfLanguageTag);
            base.OnShowView(previousViewModel);
        }

        protected override void OnLanguageChanged()
        {
            // Unlike OnShowView this uses First, so it throws if the current language's tag is
            // missing from Languages.
            Language = Languages.First(l => l.IetfLanguageTag == Translation.CurrentLanguage.IetfLanguageTag);
            base.OnLanguageChanged();
        }

        public System.Collections.Generic.List<Language> Languages { get; }

        public Language Language
        {
            get => _language;
            set
            {
                // Null is dropped silently and never reaches the translation manager.
                if (value == null)
                {
                    return;
                }

                if (SetProperty(ref _language, value))
                {
                    // The manager receives its own language object with the same IETF tag, not the
                    // wrapper. The resulting language change can come back through
                    // LanguageChangeFeed into OnLanguageChanged, which selects the Languages entry
                    // with that same tag.
                    _translationManager.SetCurrentLanguage(_translationManager.Languages.FirstOrDefault(l => l.IetfLanguageTag == value.IetfLanguageTag), true);
                }
            }
        }

        private System.Collections.Generic.List<Language> GetAvailableLanguages()
        {
            // The list is built once in the constructor; each entry is rebuilt from its IETF tag
            // together with the current Translation.
            return _translationManager.Languages.Select(l => new Language(l.IetfLanguageTag, Translation)).ToList();
        }

        public System.Collections.Generic.List<UiColorScheme> ColorSchemes { get; }

        private System.Collections.Generic.List<UiColorScheme> GetAvailableSchemes()
        {
            // Each available scheme is wrapped with a false flag; the list is fixed after
            // construction.
            return _colorScheme.AvailableColorSchemes
                .Select(c => new UiColorScheme(c, false)).ToList();
        }

        public UiColorScheme SelectedColorScheme
        {
            get => _selectedColorScheme;
            set
            {
                if (SetProperty(ref _selectedColorScheme, value))
                {
                    // Write-through: only a real change, as reported by SetProperty, updates the
                    // selector's active scheme.
                    _colorScheme.ActiveColorScheme = value.ColorScheme;
                }
            }
        }

        private UiColorScheme GetActiveScheme()
        {
            // Matches by equality against the selector's active scheme; First throws if that
            // scheme is not in AvailableColorSchemes.
            return ColorSchemes.First(s => s.ColorScheme == _colorScheme.ActiveColorScheme);
        }
    }
}
