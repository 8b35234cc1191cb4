/*
 * Shared static commands that minimize, maximize or restore the application's main window through
 * the WPF SystemCommands helpers; the window is looked up when a command executes, not when it is
 * created.
 */
using Prism.Commands;

using System.Windows;
using System.Windows.Input;

namespace Dalrotia.Spotlight.Core.Ui.Commands.WindowCommands
{
    internal static class MainWindowCommands
    {
        public static readonly ICommand MinimizeCommand =
            new DelegateCommand(() => SystemCommands.MinimizeWindow(Application.Current?.MainWindow));

        public static readonly ICommand MaximizeCommand =
            new DelegateCommand(() => SystemCommands.MaximizeWindow(Application.Current?.MainWindow));

        public static readonly ICommand RestoreCommand =
            new DelegateCommand(() => SystemCommands.RestoreWindow(Application.Current?.MainWindow));
    }
}
