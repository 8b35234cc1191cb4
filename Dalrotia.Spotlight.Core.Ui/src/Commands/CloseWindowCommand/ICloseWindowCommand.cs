using System.Windows.Input;

namespace Dalrotia.Spotlight.Core.Ui.Commands.CloseWindowCommand
{
    /// <summary>
    /// Closes the main window.
    /// </summary>
    public interface ICloseWindowCommand : ICommand
    {
    }
}
