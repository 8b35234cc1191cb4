/*
 * Creates view models from category models, with one overload each for primary and secondary
 * categories.
 */
namespace Dalrotia.Spotlight.Core.Ui.MainMenu.Categories
{
    internal interface ICategoryViewModelFactory
    {
        ICategoryViewModel Create(ICategoryModel category);
        ISecondaryCategoryViewModel Create(ISecondaryCategoryModel category);
    }
}
