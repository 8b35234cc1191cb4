/*
 * Maps a state transition to the quick-action state that describes it.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Vpn.QuickActions.States
{
  using Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments;
  using Dalrotia.Spotlight.UI.Plugin.Vpn.Models;

  internal interface IStateFactory
  {
    IState Create(StateTransition transition);
  }
}
