/*
 * Asks a command to re-query whether it can execute, either through Prism's own raise method or,
 * for generic command types, through a public RaiseCanExecuteChanged method found by reflection.
 */
using Prism.Commands;
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Common.Extensions
{
    public static class CommandExtensions
    {
        public static void UpdateCommand(this ICommand command)
        {
            switch (command)
            {
                // Prism commands raise their own CanExecuteChanged directly.
                case DelegateCommandBase commandBase:
                    commandBase.RaiseCanExecuteChanged();
                    break;

                default:
                    {
                        // Any other non-generic command is left as it is.
                        if (command.GetType().IsGenericType)
                        {
                            // If the generic type has no such method, the null-conditional call
                            // skips the invoke and nothing is raised.
                            command.GetType()
                                   .GetMethod("RaiseCanExecuteChanged")?.Invoke(command, null);
                        }
                        break;
                    }
            }
        }
    }
}
