/*
 * Fluent builder for a main menu category: the With methods chain, Build returns the category, and
 * Secondary switches to a secondary builder.
 */
namespace Dalrotia.Spotlight.Core.Ui.MainMenu.Categories
{
    public interface ICategoryBuilder
    {
        ICategoryBuilder WithName(string name);
        ICategoryBuilder WithRelativeOrder(int relativeOrder);
        ICategoryBuilder WithNewBadge();
        ICategoryBuilder WithBetaBadge();
        ISecondaryCategoryBuilder Secondary();
        ICategory Build();
    }
}
