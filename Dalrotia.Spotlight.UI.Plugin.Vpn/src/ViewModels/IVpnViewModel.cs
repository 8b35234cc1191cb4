/*
 * Gives the VPN page its parent privacy view model and the key of that parent's default view.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels
{
  using Dalrotia.Spotlight.UI.ViewModels.ViewModels.Pages.Privacy;

  internal interface IVpnViewModel
  {
    IPrivacyViewModel ParentViewModel { get; }

    string ParentDefaultViewKey { get; }
  }
}
