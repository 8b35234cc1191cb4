using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.Tiles.Commands
{
    /// <summary>
    /// The command of the install tile: opens the installation pages when installation can start.
    /// </summary>
    internal interface IInstallAntivirusCommand : ICommand
    {
    }
}
