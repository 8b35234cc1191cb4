/*
 * Names the actions that IStateViewModel.ExecuteFeed can emit: turn on, turn off, upgrade or
 * retry.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels.Dashboard
{
  public enum ActionDescriptor
  {
    TurnOnVpn,
    TurnOffVpn,
    Upgrade,
    Retry
  }
}
