using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.Tiles
{
    /// <summary>
    /// The software updater tile's command: opens the software updater page in the application.
    /// </summary>
    internal interface IOpenIntegratedSwuCommand : ICommand
    {
    }
}
