/*
 * Maps a VPN status transition to the quick action state the tile shows, registered for injection
 * as IStateFactory; only a move to NotConnected looks at the previous status and error code to
 * choose a disconnect reason.
 */
using DryIocAttributes;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments;
using Dalrotia.Spotlight.UI.Plugin.Vpn.Models;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.QuickActions.States
{
    [ExportEx(typeof(IStateFactory))]
    internal class StateFactory : IStateFactory
    {
        public IState Create(StateTransition transition)
        {
            var (from, to, errorCode) = transition;

            switch (to)
            {
                case VpnConnectionStatus.NotConnected:
                {
                    // Checked first, so traffic exhaustion wins even when the drop ends a
                    // connection attempt: Connecting to NotConnected with TrafficLimitReached
                    // gives TrafficLimitReached, not ConnectionAttemptFailed.
                    if (errorCode == VpnErrorCode.TrafficLimitReached)
                    {
                        return new Disconnected(DisconnectedReason.TrafficLimitReached);
                    }

                    // Leaving Connecting for NotConnected counts as a failed attempt whatever
                    // other error code came with it, including NoError.
                    if (from == VpnConnectionStatus.Connecting)
                    {
                        return new Disconnected(DisconnectedReason.ConnectionAttemptFailed);
                    }

                    if (errorCode != VpnErrorCode.NoError)
                    {
                        return new Disconnected(DisconnectedReason.ConnectionDropped);
                    }

                    return new Disconnected(DisconnectedReason.OrdinaryDisconnect);
                }

                case VpnConnectionStatus.Connecting:
                    return new Connecting();

                case VpnConnectionStatus.Connected:
                    return new Connected();

                case VpnConnectionStatus.Disconnecting:
                    return new Disconnecting();

                default:
                    return new Disconnected(DisconnectedReason.OrdinaryDisconnect);
            }
        }
    }
}
