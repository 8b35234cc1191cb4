/*
 * Hosts the file shredder as a navigable tool under the privacy view. It starts on the intro page
 * and moves among the intro, selection, progress and done pages. Each page change slides, with its
 * direction looked up in a fixed transition table. While the progress page is active, the base
 * handling for leaving the tool is skipped.
 */
using System;
using System.Collections.Generic;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Core.Ui;
using Dalrotia.Spotlight.Core.Ui.Animations;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.PrivacyPal.Interface.Services;
using Dalrotia.Spotlight.UI.Common.MainMenu;
using Dalrotia.Spotlight.UI.Common.Navigation;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Privacy;
using Dalrotia.Spotlight.Common.ProductLabel.Interfaces;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.ViewModels.FileShredder
{
    [ExportEx]
    [Navigation(typeof(PrivacyViewModel))]
    public class FileShredderViewModel : IntegratedToolProxyViewModel<IPrivacyViewModel>
    {
        /// <summary>
        /// Each entry pairs a from-page and to-page with a slide direction. For example, selection
        /// to intro slides back, while done to selection slides forward again for a new round.
        /// </summary>
        private readonly List<DirectionItem<Page>> _directionMap = new List<DirectionItem<Page>>
        {
            new DirectionItem<Page>(Page.Intro, Page.Selection, Direction.Forward),
            new DirectionItem<Page>(Page.Selection, Page.Intro, Direction.Back),
            new DirectionItem<Page>(Page.Selection, Page.Progress, Direction.Forward),
            new DirectionItem<Page>(Page.Progress, Page.Done, Direction.Forward),
            new DirectionItem<Page>(Page.Done, Page.Selection, Direction.Forward)
        };

        public FileShredderViewModel(
            ITelemetryServiceClient telemetryService,
            ITranslationManager translationManager,
            IViewResolver viewResolver,
            IMainMenuModel mainMenuModel,
            IProduct product,
            IPrivacyViewModel privacyViewModel) : base(telemetryService, translationManager, viewResolver, mainMenuModel, product, privacyViewModel)
        {
        }

        public override Type DefaultViewModel => typeof(FileShredderIntroViewModel);

        protected override void GetAnimationProperties(object newView, out Direction direction, out AnimationType animation)
        {
            direction = GetDirection(newView, _directionMap);
            animation = AnimationType.Slide;
        }

        /// <summary>
        /// The check compares exact types, so only the progress view model itself, not a subclass,
        /// skips the base leave handling. From every other page the tool leaves through the base
        /// handling.
        /// </summary>
        protected override void OnHidingLeaveTool()
        {
            if (ActivePage?.GetType() == typeof(FileShredderProgressViewModel))
            {
                return;
            }
            base.OnHidingLeaveTool();
        }

        private enum Page
        {
            Intro,
            Selection,
            Progress,
            Done
        }
    }
}
