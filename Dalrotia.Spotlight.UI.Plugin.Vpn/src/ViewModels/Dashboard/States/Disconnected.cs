/*
 * Dashboard state for a stopped VPN. Its title, command and error flag are fixed once in the
 * constructor from the disconnect reason. Equality and hashing go only by Reason, so two instances
 * built from the same reason compare equal.
 */
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Models;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels.Dashboard.States
{
    internal sealed class Disconnected : IState
    {
        public Disconnected(DisconnectedReason reason)
        {
            Reason = reason;

            switch (Reason)
            {
                case DisconnectedReason.OrdinaryDisconnect:
                // Any reason value not matched by another case falls through to this error-free
                // presentation with a primary TurnOnVpn command.
                default:
                    Title = new Label("VpnDashboardTitleVpnOff", "VpnDashboardVpnTitleTurnedOff");
                    Command = new StateCommand(new Label("VpnDashboardTurnOnBtn", "VpnDashboardVpnTurnOn"), isPrimary: true,
                        ActionDescriptor.TurnOnVpn);
                    HasError = false;
                    break;

                // A failed attempt and a dropped connection share one presentation and both offer
                // Retry. They differ only in Reason, so they still compare unequal.
                case DisconnectedReason.ConnectionAttemptFailed:
                case DisconnectedReason.ConnectionDropped:
                    Title = new Label("VpnDashboardTitleVpnConnectionFailed", "VpnDashboardVpnTitleConnectionError");
                    Command = new StateCommand(new Label("VpnDashboardRetryBtn", "VpnDashboardVpnRetry"), isPrimary: true,
                        ActionDescriptor.Retry);
                    HasError = true;
                    break;

                // Marked as an error and offers Upgrade; StateViewModel also bases
                // IsUpgradeLinkShown on this reason.
                case DisconnectedReason.TrafficLimitReached:
                    Title = new Label("VpnDashboardTitleVpnLimitReached", "VpnDashboardVpnTitleTrafficLimitReached");
                    Command = new StateCommand(new Label("VpnDashboardUpgradeBtn", "VpnDashboardVpnUpgrade"), isPrimary: true,
                        ActionDescriptor.Upgrade);
                    HasError = true;
                    break;
            }
        }

        public ILabel Title { get; }

        public StateCommand Command { get; }

        public bool HasError { get; }

        public DisconnectedReason Reason { get; }

        public override bool Equals(object obj) => obj is Disconnected disconnected && disconnected.Reason == Reason;

        public override int GetHashCode() => Reason.GetHashCode();
    }
}
