/*
 * Maps a state-machine transition to the dashboard state to display, using the old status, the new
 * status and the error code.
 */
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments;
using Dalrotia.Spotlight.UI.Plugin.Vpn.Models;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels.Dashboard.States
{
    [ExportEx(typeof(IStateFactory))]
    internal class StateFactory : IStateFactory
    {
        public IState Create(StateTransition transition)
        {
            var (oldStatus, status, error) = transition;
            switch (status)
            {
                case VpnConnectionStatus.Disconnected:
                    // Checked first, so the traffic limit wins over the other disconnect reasons,
                    // even when the previous status was Connecting.
                    if (error == VpnErrorCode.TrafficLimitReached)
                    {
                        return new Disconnected(DisconnectedReason.TrafficLimitReached);
                    }

                    // For example, (Connecting, Disconnected, NoError) becomes
                    // ConnectionAttemptFailed. (Connected, Disconnected, any other error) reaches
                    // the next check and becomes ConnectionDropped.
                    if (oldStatus == VpnConnectionStatus.Connecting)
                    {
                        return new Disconnected(DisconnectedReason.ConnectionAttemptFailed);
                    }

                    if (error != VpnErrorCode.NoError)
                    {
                        return new Disconnected(DisconnectedReason.ConnectionDropped);
                    }

                    break;

                case VpnConnectionStatus.Connecting:
                    return new Connecting();

                case VpnConnectionStatus.Connected:
                    return new Connected();

                case VpnConnectionStatus.Disconnecting:
                    return new Disconnecting();
            }

            // Reached by a clean disconnect and by any status not matched above.
            return new Disconnected(DisconnectedReason.OrdinaryDisconnect);
        }
    }
}
