/*
 * Lists the causes of a VPN disconnect: a failed connect attempt, a dropped connection, a reached
 * traffic limit, or an ordinary disconnect.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Vpn.QuickActions.States
{
  using Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments;
  using Dalrotia.Spotlight.UI.Plugin.Vpn.Models;

  internal enum DisconnectedReason
  {
    ConnectionAttemptFailed,
    ConnectionDropped,
    TrafficLimitReached,
    OrdinaryDisconnect
  }
}
