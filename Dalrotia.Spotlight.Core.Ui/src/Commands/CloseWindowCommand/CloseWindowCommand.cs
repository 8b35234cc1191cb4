/*
 * Command that calls the main window model's Close method when executed, with no can-execute
 * condition.
 */
using Dalrotia.Spotlight.Core.Ui.Windows.MainWindow;

using Prism.Commands;

namespace Dalrotia.Spotlight.Core.Ui.Commands.CloseWindowCommand
{
    internal class CloseWindowCommand : DelegateCommand, ICloseWindowCommand
    {
        public CloseWindowCommand(IMainWindowModel mainWindowModel) : base(mainWindowModel.Close)
        {
        }
    }
}
