/*
 * View model for one badge whose translated Text is raised again on every language change; the
 * subscription is disposed with the view model.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Core.Ui.Foundation;

using System;

namespace Dalrotia.Spotlight.Core.Ui.MainMenu.Badges
{
    internal sealed class BadgeViewModel : DisposableViewModel, IBadgeViewModel
    {
        private readonly ITranslator _translator;

        public BadgeViewModel(ITranslator translator, CategoryBadge badge)
        {
            _translator = translator;
            Badge = badge;

            AddAnchor(_translator
                .LanguageChangeFeed
                .Subscribe(_ => RaisePropertyChanged(nameof(Text))));
        }

        /// <summary>
        /// The resource key embeds the enum name, so a badge X uses "MainMenuXBadgeText".
        /// </summary>
        public string Text => _translator.Translate($"MainMenu{Badge}BadgeText");

        public CategoryBadge Badge { get; }
    }
}
