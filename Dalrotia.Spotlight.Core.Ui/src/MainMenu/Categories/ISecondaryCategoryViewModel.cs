namespace Dalrotia.Spotlight.Core.Ui.MainMenu.Categories
{
    internal interface ISecondaryCategoryViewModel : IMainMenuItemViewModel
    {
    }
}
