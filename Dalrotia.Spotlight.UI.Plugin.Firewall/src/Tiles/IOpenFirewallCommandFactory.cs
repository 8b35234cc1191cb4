/*
 * Hands out an ICommand through a parameterless Create call.
 */
using System.Windows.Input;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.Tiles
{
    internal interface IOpenFirewallCommandFactory
    {
        ICommand Create();
    }
}
