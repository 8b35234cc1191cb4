using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.PrivacyPal.Tiles
{
    /// <summary>
    /// The tile command that starts the companion app with its arguments.
    /// </summary>
    internal interface IPrivacyPalCommand : ICommand
    {
    }
}
