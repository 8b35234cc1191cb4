/*
 * Describes a dashboard state by its title label, its StateCommand, and whether it shows an error.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels.Dashboard.States
{
  using Dalrotia.Spotlight.UI.Plugin.Dashboard.Models;

  internal interface IState
  {
    ILabel Title { get; }

    StateCommand Command { get; }

    bool HasError { get; }
  }
}
