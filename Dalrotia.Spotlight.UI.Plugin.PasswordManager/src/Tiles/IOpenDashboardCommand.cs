using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.PasswordManager.Tiles
{
    /// <summary>
    /// Opens the password manager's web dashboard in the default browser.
    /// </summary>
    internal interface IOpenDashboardCommand : ICommand
    {
    }
}
