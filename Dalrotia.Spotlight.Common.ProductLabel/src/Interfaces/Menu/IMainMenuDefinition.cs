/*
 * Defines a main menu as upper and lower arrays of item definitions.
 */
namespace Dalrotia.Spotlight.Common.ProductLabel.Interfaces.Menu
{
    public interface IMainMenuDefinition
    {
        MenuItemDefinition[] UpperItems { get; }
        MenuItemDefinition[] LowerItems { get; }
    }
}
