/*
 * Dashboard state for an active connection: a non-primary command that requests TurnOffVpn, and no
 * error. All instances are equal, so the constant hash code is consistent with Equals.
 */
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Models;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels.Dashboard.States
{
    internal sealed class Connected : IState
    {
        public ILabel Title => new Label("VpnDashboardTitleVpnOn", "VpnDashboardVpnTitleTurnedOn");

        public StateCommand Command => new(new Label("VpnDashboardTurnOffBtn", "VpnDashboardVpnTurnOff"), isPrimary: false, ActionDescriptor.TurnOffVpn);

        public bool HasError => false;

        public override bool Equals(object obj) => obj is Connected;

        public override int GetHashCode() => 0;
    }
}
