/*
 * Dashboard state while disconnecting: a primary command with no action, so the button stays
 * disabled, and no error. All instances are equal, which matches the constant hash code.
 */
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Models;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels.Dashboard.States
{
    internal sealed class Disconnecting : IState
    {
        public ILabel Title => new Label("VpnDashboardTitleDisconnecting", "VpnDashboardVpnTitleDisconnecting");

        public StateCommand Command => new(new Label("VpnDashboardTurnOnBtn", "VpnDashboardVpnTurnOn"), isPrimary: true);

        public bool IsPrimaryCommand => true;

        public bool HasError => false;

        public override bool Equals(object obj) => obj is Disconnecting;

        public override int GetHashCode() => 0;
    }
}
