/*
 * Describes a quick-action state by its description label, its command label, and whether it shows
 * an error.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Vpn.QuickActions.States
{
  using Dalrotia.Spotlight.UI.Plugin.Dashboard.Models;

  internal interface IState
  {
    ILabel Description { get; }

    ILabel Command { get; }

    bool HasError { get; }
  }
}
