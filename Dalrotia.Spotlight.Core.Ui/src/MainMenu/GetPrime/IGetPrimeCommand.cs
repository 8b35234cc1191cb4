using System.Windows.Input;

namespace Dalrotia.Spotlight.Core.Ui.MainMenu.GetPrime
{
    /// <summary>
    /// Command run by the GetPrime button of the main menu.
    /// </summary>
    public interface IGetPrimeCommand : ICommand
    {
    }
}
