/*
 * Exposes VPN state changes as an observable stream of StateTransition values.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Vpn.Models
{
  using System;

  internal interface IVpnStateMachine
  {
    IObservable<StateTransition> StateFeed { get; }
  }
}
