/*
 * Repeats the quick-action enum's four disconnect reasons for the dashboard state types.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels.Dashboard.States
{
  internal enum DisconnectedReason
  {
    ConnectionAttemptFailed,
    ConnectionDropped,
    TrafficLimitReached,
    OrdinaryDisconnect
  }
}
