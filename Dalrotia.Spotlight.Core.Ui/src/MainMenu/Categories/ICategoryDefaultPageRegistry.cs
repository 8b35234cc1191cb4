/*
 * Registers, for a primary or a secondary category, a factory that produces its default page view
 * model.
 */
using System;
using Dalrotia.Spotlight.Core.Ui.Foundation;

namespace Dalrotia.Spotlight.Core.Ui.MainMenu.Categories
{
    public interface ICategoryDefaultPageRegistry
    {
        void Register(ICategory category, Func<IViewModel> defaultPage);
        void Register(ISecondaryCategory category, Func<IViewModel> defaultPage);
    }
}
