/*
 * Account menu view model with popup items and a register command. It has separate visibility
 * flags for the register button, the account button and the menu as a whole.
 */
namespace Dalrotia.Spotlight.Core.Ui.TitleBar.MyAccountMenu
{
    using System.Windows.Input;

    using Dalrotia.Spotlight.Core.Ui.TitleBar.Popup;

    public interface IMyAccountMenuViewModel : IHasPopup
    {
        bool IsRegisterButtonVisible { get; }

        bool IsAccountButtonVisible { get; }

        ICommand RegisterCommand { get; }

        bool IsVisible { get; }
    }
}
