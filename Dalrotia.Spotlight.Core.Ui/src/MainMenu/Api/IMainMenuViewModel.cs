namespace Dalrotia.Spotlight.Core.Ui.MainMenu.Api
{
    /// <summary>
    /// Public view of the main menu.
    /// </summary>
    public interface IMainMenuViewModel : IMenuSelectionController
    {
    }
}
