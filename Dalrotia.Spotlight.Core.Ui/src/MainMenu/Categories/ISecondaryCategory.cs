/*
 * A secondary main menu category, identified only by its name.
 */
namespace Dalrotia.Spotlight.Core.Ui.MainMenu.Categories
{
    public interface ISecondaryCategory
    {
        string Name { get; }
    }
}
