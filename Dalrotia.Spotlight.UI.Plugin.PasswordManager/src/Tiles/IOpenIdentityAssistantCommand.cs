using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.Tiles
{
    /// <summary>
    /// Opens the identity assistant: its web dashboard or its page in the application.
    /// </summary>
    internal interface IOpenIdentityAssistantCommand : ICommand
    {
    }
}
