/*
 * Defines the VPN model as observable feeds for regions, traffic, the selected region, license,
 * latency and a disconnect countdown. It also provides calls to refresh, read the connection
 * status, disconnect, and reconnect to a region.
 */
namespace Dalrotia.Spotlight.UI.Plugin.Vpn.Models
{
  using System;
  using Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments;

  internal interface IVpnModel
  {
    IObservable<RegionList> RegionsFeed { get; }

    IObservable<TrafficData> TrafficFeed { get; }

    IObservable<string> SelectedRegionFeed { get; }

    IObservable<VpnLicenseInfo> LicenseFeed { get; }

    IObservable<LatencyData> LatencyFeed { get; }

    IObservable<Countdown> DisconnectTimerFeed { get; }

    void Refresh();

    VpnStatusInfo GetConnectionStatus();

    void Disconnect();

    void Reconnect(RemoteConnectionSettings regionSettings);
  }
}
