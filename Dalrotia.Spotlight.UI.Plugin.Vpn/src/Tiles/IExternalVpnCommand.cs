using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.Tiles
{
    /// <summary>
    /// The VPN tile's command when the VPN is a separate app: starts that app.
    /// </summary>
    internal interface IExternalVpnCommand : ICommand
    {
    }
}
