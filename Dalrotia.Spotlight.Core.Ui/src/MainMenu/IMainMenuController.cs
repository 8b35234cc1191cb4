/*
 * Sets the main menu to a collapsed, small or normal state.
 */
namespace Dalrotia.Spotlight.Core.Ui.MainMenu
{
    public interface IMainMenuController
    {
        void SetState(MenuState state);
    }
}
