/*
 * Tracks whether the license is Pro and provides a command that shows the upsell.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels.Dashboard
{
  using System;
  using System.ComponentModel;
  using System.Windows.Input;

  internal interface IVpnLicenseViewModel : INotifyPropertyChanged, IDisposable
  {
    bool IsPro { get; set; }

    ICommand ShowUpsellCommand { get; }
  }
}
