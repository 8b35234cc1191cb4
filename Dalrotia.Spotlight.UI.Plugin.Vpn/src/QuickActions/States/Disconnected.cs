/*
 * Quick action state for a stopped VPN; the reason picks description, command label and error flag
 * once in the constructor, and equality and hashing use only the reason.
 */
using Dalrotia.Spotlight.UI.Plugin.Dashboard.Models;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.QuickActions.States
{
    internal sealed class Disconnected : IState
    {
        public Disconnected(DisconnectedReason reason)
        {
            Reason = reason;

            switch (Reason)
            {
                // A failed attempt and a dropped connection share one error text and a retry
                // command.
                case DisconnectedReason.ConnectionAttemptFailed:
                case DisconnectedReason.ConnectionDropped:
                    Description = new Label("VpnQuickActionDescriptionConnectionError", "VpnQuickActionDescriptionConnectionError");
                    Command = new Label("VpnQuickActionRetry", "VpnQuickActionRetry");
                    HasError = true;

                    break;

                // Running out of traffic is also an error, but its command points to an upgrade
                // instead of a retry.
                case DisconnectedReason.TrafficLimitReached:
                    Description = new Label("VpnQuickActionDescriptionTrafficLimitReached", "VpnQuickActionDescriptionTrafficLimitReached");
                    Command = new Label("VpnQuickActionUpgrade", "VpnQuickActionUpgrade");
                    HasError = true;

                    break;

                // OrdinaryDisconnect and any other reason show the plain turned-off text with a
                // turn-on command and no error.
                default:
                    Description = new Label("VpnQuickActionDescriptionTurnedOff", "VpnQuickActionDescriptionTurnedOff");
                    Command = new Label("VpnQuickActionDescriptionTurnOn", "VpnQuickActionDescriptionTurnOn");
                    HasError = false;

                    break;
            }
        }

        public ILabel Description { get; }

        public ILabel Command { get; }

        public bool HasError { get; }

        public DisconnectedReason Reason { get; }

        public override bool Equals(object obj)
        {
            return obj is Disconnected other && other.Reason == Reason;
        }

        public override int GetHashCode()
        {
            return Reason.GetHashCode();
        }
    }
}
