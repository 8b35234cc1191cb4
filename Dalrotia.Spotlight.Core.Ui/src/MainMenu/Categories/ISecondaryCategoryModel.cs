namespace Dalrotia.Spotlight.Core.Ui.MainMenu.Categories
{
    /// <summary>
    /// Model of a secondary menu category; it carries only the shared item data.
    /// </summary>
    internal interface ISecondaryCategoryModel : IMainMenuItemModel
    {
    }
}
