/*
 * Binds the region list and the chosen region, and connects to the selected one. It raises
 * property change notifications and is disposable.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels.Dashboard
{
  using System;
  using System.Collections.ObjectModel;
  using System.ComponentModel;
  using Dalrotia.Spotlight.UI.Plugin.Vpn.Common;

  internal interface IRegionsViewModel : INotifyPropertyChanged, IDisposable
  {
    ObservableCollection<RegionInfo> Regions { get; }

    RegionInfo SelectedRegion { get; set; }

    void ConnectToSelected();
  }
}
