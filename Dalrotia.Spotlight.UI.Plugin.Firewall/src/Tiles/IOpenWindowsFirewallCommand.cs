using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.Tiles
{
    /// <summary>
    /// The tile command that opens the Windows firewall in the control panel.
    /// </summary>
    internal interface IOpenWindowsFirewallCommand : ICommand
    {
    }
}
