/*
 * Base view model for a main menu entry. It takes the name, badge flags and sort order from its
 * model and derives the caption and icon lookups from the name. It also owns the badge view models
 * and the language subscription, which are disposed along with it.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.MainMenu.Badges;
using Dalrotia.Spotlight.Core.Ui.Resources;

using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Core.Ui.MainMenu.Categories
{
    internal abstract class MainMenuItemViewModel : DisposableViewModel, IMainMenuItemViewModel
    {
        private readonly IMainMenuItemModel _model;
        private readonly IImagePathProvider _imagePath;
        private readonly ITranslator _translator;

        protected MainMenuItemViewModel(
            IMainMenuItemModel model,
            IImagePathProvider imagePath,
            ITranslator translator,
            IViewModel defaultPage,
            IBadgeFactory badgeFactory)
        {
            _model = model;
            _imagePath = imagePath;
            _translator = translator;

            DefaultPage = defaultPage;

            Name = _model.Name;

            AddAnchor(_translator
                .LanguageChangeFeed
                .Subscribe(_ => RaisePropertyChanged(nameof(CaptionText))));

            Badges = badgeFactory.Create(_model.Badge);
            AddAnchors(Badges);
        }

        public string Name { get; }

        /// <summary>
        /// Keys are built from Name: a name "Home" gives caption key "HomeMenuItemText" and icon
        /// key "imgHomeMenuItem".
        /// </summary>
        public string CaptionText => _translator.Translate(Name + "MenuItemText");

        public string IconPath => _imagePath.GetImagePath("img" + Name + "MenuItem");

        public IViewModel DefaultPage { get; }

        public IEnumerable<IBadgeViewModel> Badges { get; }

        /// <summary>
        /// Orders items by the model's RelativeOrder. The same instance compares equal, and any
        /// other implementation, or null, sorts before this one because 1 is returned.
        /// </summary>
        public int CompareTo(IMainMenuItemViewModel other)
        {
            if (ReferenceEquals(other, this)) return 0;

            if (!(other is MainMenuItemViewModel otherModel)) return 1;

            return _model.RelativeOrder.CompareTo(otherModel._model.RelativeOrder);
        }
    }
}
