/*
 * View model for one popup menu entry. Its text comes from the translator or from a literal
 * fallback, and it is refreshed when the language changes.
 */
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Common.Interface;
using System;
using System.Reactive;
using System.Windows.Input;
using System.Reactive.Linq;
using System.Reactive.Disposables;

namespace Dalrotia.Spotlight.Core.Ui.TitleBar.Popup
{
    public sealed class PopupItemViewModel : DisposableViewModel
    {
        private readonly ITranslator _translator;

        public string LocId { get; set; }

        public string CustomText { get; set; }

        /// <summary>
        /// A non-empty LocId wins. With LocId null and CustomText "Sign out" the result is "Sign
        /// out"; with any LocId set, CustomText is ignored.
        /// </summary>
        public string Text => !string.IsNullOrEmpty(LocId) ? _translator.Translate(LocId) : CustomText;

        public ICommand Command { get; set; }

        /// <summary>
        /// These auto-properties raise no change notification, so after construction a bound view
        /// is only told about changes to Text.
        /// </summary>
        public bool IsChecked { get; set; }

        public bool IsVisible { get; set; } = true;

        public bool HasSeparator { get; set; } = true;

        public PopupItemViewModel(ITranslator translator)
        {
            _translator = translator;

            AddAnchor(
                _translator.LanguageChangeFeed.Subscribe(
                    _ =>
                    {
                        // Text is computed, so raising its name makes bindings re-read it in the
                        // new language.
                        RaisePropertyChanged(nameof(Text));
                    }));
        }
    }
}
