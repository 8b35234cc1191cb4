/*
 * Builds a secondary category; it is reached through the Secondary method on the category builder.
 */
namespace Dalrotia.Spotlight.Core.Ui.MainMenu.Categories
{
    public interface ISecondaryCategoryBuilder
    {
        ISecondaryCategory Build();
    }
}
