/*
 * Dashboard state while connecting. Its command carries no action, so StateViewModel disables it.
 * Every instance equals every other, which keeps the constant zero hash code consistent.
 */
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Models;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels.Dashboard.States
{
    internal sealed class Connecting : IState
    {
        public ILabel Title => new Label("VpnDashboardTitleVpnConnecting", "VpnDashboardVpnTitleConnecting");

        public StateCommand Command => new(new Label("VpnDashboardTurnOffBtn", "VpnDashboardVpnTurnOff"), isPrimary: false);

        public bool HasError => false;

        public override bool Equals(object obj) => obj is Connecting;

        public override int GetHashCode() => 0;
    }
}
