/*
 * Keeps a UI list of VPN regions and the chosen region in step with three feeds from the VPN
 * model: region lists, the stored selected region name and latency updates. Each region list
 * becomes RegionInfo items, which are de-duplicated by Id and indexed by Id in a dictionary. The
 * bound collection is then replaced on the UI dispatcher, and the selection is worked out again
 * without reconnecting. Picking a region through the SelectedRegion setter while connected
 * reconnects to the matching server settings. Latency updates go both to the RegionInfo item and
 * to the raw settings of the current list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Core.Ui.Foundation;
using Dalrotia.Spotlight.Core.Ui.Resources;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments;
using Dalrotia.Spotlight.UI.Common.ViewModels;
using Dalrotia.Spotlight.UI.Plugin.Vpn.Common;
using Dalrotia.Spotlight.UI.Plugin.Vpn.Models;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.ViewModels.Dashboard
{
    [ExportEx(typeof(IRegionsViewModel))]
    internal class RegionsViewModel : DisposableViewModel, IRegionsViewModel
    {
        public RegionsViewModel(
            IVpnModel vpnModel,
            IVpnLicenseViewModel licenseViewModel,
            IUiThreadDispatcher uiDispatcher,
            IImagePathProvider imagePathProvider)
        {
            _vpnModel = vpnModel;
            _licenseViewModel = licenseViewModel;
            _uiDispatcher = uiDispatcher;
            _imagePathProvider = imagePathProvider;
            AddAnchors(_vpnModel.RegionsFeed.Subscribe(OnRegionsChanged),
                _vpnModel.SelectedRegionFeed.Subscribe(OnSelectedRegionChanged),
                _vpnModel.LatencyFeed.Subscribe(OnLatencyChanged));
        }

        public ObservableCollection<RegionInfo> Regions
        {
            get => _regions;
            private set => SetProperty(ref _regions, value);
        }

        public RegionInfo SelectedRegion
        {
            get => _selectedRegion;
            set
            {
                // A null pushed by the view is ignored, so the current selection survives it.
                if (value == null)
                {
                    return;
                }

                // SetProperty returns false when the value equals the current one, so picking the
                // same region again never triggers a reconnect.
                if (!SetProperty(ref _selectedRegion, value))
                {
                    return;
                }

                // A reconnect happens only while connected; a null status makes the comparison
                // false, so the choice is only stored.
                if (_vpnModel.GetConnectionStatus()?.Status == VpnConnectionStatus.Connected)
                {
                    ConnectToSelected();
                }
            }
        }

        /// <summary>
        /// Finds the first server settings entry in the last received list whose Id matches the
        /// selected region and passes it to Reconnect. Nothing happens if no list has arrived,
        /// nothing is selected or no Id matches.
        /// </summary>
        public void ConnectToSelected()
            => _regionList?.ServersConnectionSettings?
                .FirstOrNone(settings => settings.Id.Equals(SelectedRegion?.Id))
                .MatchSome(_vpnModel.Reconnect);

        /// <summary>
        /// Both the displayed item and the raw settings get the new value, so the settings that
        /// ConnectToSelected later passes to Reconnect carry the latest latency.
        /// </summary>
        private void OnLatencyChanged(LatencyData data)
        {
            _regionsInfoCollection.GetValueOrNone(data.Id)
                .MatchSome(region => region.Latency = data.Latency);

            _regionList.ServersConnectionSettings.FirstOrNone(setting => setting.Id == data.Id)
                .MatchSome(settings => settings.Latency = data.Latency);
        }

        private void OnRegionsChanged(RegionList regions)
        {
            // DistinctBy keeps the first item for each Id, which ToDictionary needs because it
            // throws on duplicate keys. For example, settings with Ids A, B, A give two items, A
            // and B, with the first A kept.
            var uiRegions = regions.ServersConnectionSettings
                .Select(settings => new RegionInfo(_imagePathProvider, settings))
                .DistinctBy(region => region.Id)
                .ToList();

            // These fields are set on the feed's thread at once, while the bound collection is
            // replaced later on the dispatcher.
            _regionList = regions;
            _regionsInfoCollection = uiRegions.ToDictionary(region => region.Id);
            RefreshUiRegions(uiRegions);
        }

        private void OnSelectedRegionChanged(string selectedRegion)
        {
            _storedSelectedRegion = selectedRegion;
            // Dispatched because the selection change raises a property notification for the view.
            _uiDispatcher.BeginInvoke(SelectRegionWithoutReconnect);
        }

        private void RefreshUiRegions(IReadOnlyCollection<RegionInfo> regionList)
        {
            _uiDispatcher.BeginInvoke(() =>
            {
                // The whole collection is swapped, and the selection is picked again because the
                // new items are new RegionInfo instances.
                Regions = new ObservableCollection<RegionInfo>(regionList);
                SelectRegionWithoutReconnect();
            });
        }

        private Maybe<RegionInfo> GetSelectedRegion()
        {
            // Pro users get the stored region when one exists; everyone else gets the list's
            // default. For example, IsPro false, stored "X" and default "Y" give "Y".
            var regionName = _licenseViewModel.IsPro && !string.IsNullOrEmpty(_storedSelectedRegion)
                ? _storedSelectedRegion
                : _regionList?.DefaultRegion;

            // An empty name, or one missing from the current list, yields None, and the selection
            // is left as it was.
            if (string.IsNullOrEmpty(regionName) || !_regionsInfoCollection.TryGetValue(regionName, out var region))
            {
                return Maybe<RegionInfo>.None;
            }

            return region;
        }

        private void SelectRegionWithoutReconnect()
        {
            // Sets the backing field directly and bypasses the setter, so a selection that comes
            // from the model or a refresh never reconnects.
            GetSelectedRegion()
                .MatchSome(region => SetProperty(ref _selectedRegion, region, nameof(SelectedRegion)));
        }

        private readonly IVpnModel _vpnModel;
        private readonly IVpnLicenseViewModel _licenseViewModel;
        private readonly IUiThreadDispatcher _uiDispatcher;
        private readonly IImagePathProvider _imagePathProvider;
        private RegionList _regionList;
        private ObservableCollection<RegionInfo> _regions = new ObservableCollection<RegionInfo>();
        private RegionInfo _selectedRegion;
        private Dictionary<string, RegionInfo> _regionsInfoCollection = new Dictionary<string, RegionInfo>();
        private string _storedSelectedRegion;
    }
}
