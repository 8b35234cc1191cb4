/*
 * Builds the dashboard state for a given state transition.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels.Dashboard.States
{
  using Dalrotia.Spotlight.UI.Plugin.Vpn.Models;

  internal interface IStateFactory
  {
    IState Create(StateTransition transition);
  }
}
