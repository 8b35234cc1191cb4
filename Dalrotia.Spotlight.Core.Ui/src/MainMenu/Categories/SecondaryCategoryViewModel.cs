/*
 * Menu item view model for a secondary category. It adds no members and passes its model, image
 * lookup, translator, default page and badge factory straight to the shared base, which does the
 * work.
 */
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.MainMenu.Badges;
using Dalrotia.Spotlight.Core.Ui.Resources;

namespace Dalrotia.Spotlight.Core.Ui.MainMenu.Categories
{
    internal sealed class SecondaryCategoryViewModel : MainMenuItemViewModel, ISecondaryCategoryViewModel
    {
        public SecondaryCategoryViewModel(
            ISecondaryCategoryModel model,
            IImagePathProvider imagePath,
            ITranslator translator,
            IViewModel defaultPage,
            IBadgeFactory badgeFactory)
            : base(model, imagePath, translator, defaultPage, badgeFactory)
        {

        }
    }
}
