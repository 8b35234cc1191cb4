/*
 * Adds primary and secondary categories to the main menu and removes them, with an overload for
 * each kind.
 */
namespace Dalrotia.Spotlight.Core.Ui.MainMenu.Categories
{
    public interface IMainMenuCategoriesRegistry
    {
        void Add(ICategory category);
        void Add(ISecondaryCategory category);

        void Remove(ICategory category);
        void Remove(ISecondaryCategory category);
    }
}
