/*
 * Declares a factory that produces the command opening the password manager.
 */
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.Commands
{
    internal interface IOpenPasswordManagerCommandFactory
    {
        ICommand Create();
    }
}
