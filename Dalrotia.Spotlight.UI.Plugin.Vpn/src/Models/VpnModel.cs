/*
 * Wraps the VPN service client for the UI, and every public call first checks that the VPN app is
 * installed, otherwise doing nothing or returning null. Service events become observable feeds
 * once, in the constructor. Connection changes run on thread-pool threads: Reconnect reads the
 * status, disconnects and polls until NotConnected if needed, then records telemetry and asks the
 * service to connect.
 */
using System;
using System.Reactive.Linq;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Vpn;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Response;
using Dalrotia.Spotlight.Plugin.Vpn.Interface.Services;
using DryIocAttributes;
using Serilog;
using Dalrotia.Common.Guards;

namespace Dalrotia.Spotlight.UI.Plugin.Vpn.Models
{
    [ExportEx(typeof(IVpnModel))]
    class VpnModel : IVpnModel
    {
        /// <summary>
        /// Each feed stays an empty observable unless CreateEventFeeds replaces it, so when the app
        /// is missing at construction, subscribers get an immediate completion.
        /// </summary>
        public IObservable<RegionList> RegionsFeed { get; private set; } = Observable.Empty<RegionList>();
        public IObservable<TrafficData> TrafficFeed { get; private set; } = Observable.Empty<TrafficData>();
        public IObservable<string> SelectedRegionFeed { get; private set; } = Observable.Empty<string>();
        public IObservable<VpnLicenseInfo> LicenseFeed { get; private set; } = Observable.Empty<VpnLicenseInfo>();
        public IObservable<LatencyData> LatencyFeed { get; private set; } = Observable.Empty<LatencyData>();
        public IObservable<Countdown> DisconnectTimerFeed { get; private set; } = Observable.Empty<Countdown>();

        readonly ILogger _logger = LoggerFactory.GetLogger<VpnModel>(Component.UI);
        readonly IVpnApp _vpnApp;
        readonly IVpnServiceClient _vpnService;
        readonly ITelemetryServiceClient _telemetryService;
        readonly IConditionAwaiter _conditionAwaiter;
        readonly ITaskRunner _taskRunner;

        public VpnModel(
            IVpnApp vpnApp,
            IVpnServiceClient vpnService,
            ITelemetryServiceClient telemetryService,
            IConditionAwaiter conditionAwaiter,
            ITaskRunner taskRunner)
        {
            _vpnApp = vpnApp;
            _vpnService = vpnService;
            _telemetryService = telemetryService;
            _conditionAwaiter = conditionAwaiter;
            _taskRunner = taskRunner;

            // Must run after the fields are assigned, since building the feeds reads _vpnApp and
            // _vpnService; the installed check happens only here, so installing the app later does
            // not fill the feeds.
            CreateEventFeeds();
        }

        public void Refresh()
        {
            if (!_vpnApp.IsInstalled())
            {
                return;
            }
            _vpnService.RefreshRegions();
            _vpnService.RefreshSelectedRegion();
            _vpnService.RefreshTraffic();
            _vpnService.RefreshIp();
        }

        /// <summary>
        /// Returns null when the app is missing, when there is no response, or when the response
        /// failed, so callers cannot tell these apart; a success always reports NoError and leaves
        /// Message null.
        /// </summary>
        public VpnStatusInfo GetConnectionStatus()
        {
            if (!_vpnApp.IsInstalled())
            {
                return null;
            }
            var response = _vpnService.GetStatus();

            if (response == null || !response.IsSuccess())
            {
                return null;
            }
            return new VpnStatusInfo() { Status = response.Status, ErrorCode = VpnErrorCode.NoError };
        }

        public void Disconnect()
        {
            if (!_vpnApp.IsInstalled())
            {
                return;
            }
            _telemetryService.VpnDisconnect();
            // Telemetry is sent on the calling thread before the disconnect request is queued, and
            // the method returns without waiting for the disconnection.
            _taskRunner.StartOnThreadPoolThread(() => _vpnService.DisconnectVpn());
        }

        public void Reconnect(RemoteConnectionSettings regionSettings)
        {
            if (!_vpnApp.IsInstalled())
            {
                return;
            }
            // The null check comes after the installed check, so a null argument is silently
            // ignored when the app is missing.
            Guard.NotNull(regionSettings, nameof(regionSettings));

            _taskRunner.StartOnThreadPoolThread(() =>
            {
                if (!EnsureDisconnected())
                {
                    return;
                }
                Connect(regionSettings);
            });
        }

        private void Connect(RemoteConnectionSettings settings)
        {
            var args = ToConnectionArgs(settings);

            _telemetryService.VpnConnect(new TelemetryVpnConnectionArgs
            {
                Host = args.Host,
                Id = args.Id,
                Latency = args.Latency,
                Port = args.Port,
                Protocol = args.Protocol
            });

            _vpnService.ConnectVpn(args);
        }

        /// <summary>
        /// Returns true at once when the status is null or anything other than Connected; otherwise
        /// it disconnects and polls IsDisconnected, passing the awaiter a one-minute and a 50 ms
        /// span, and on timeout logs and returns false so Reconnect skips the connect.
        /// </summary>
        private bool EnsureDisconnected()
        {
            var connectionStatus = GetConnectionStatus();
            var isStatusNotConnected = connectionStatus == null || connectionStatus.Status != VpnConnectionStatus.Connected;

            if (isStatusNotConnected)
            {
                return true;
            }

            // Disconnect only queues the request on another thread-pool thread, which is why the
            // result must be polled here.
            Disconnect();

            if (_conditionAwaiter.Await(
                IsDisconnected,
                TimeSpan.FromMinutes(1),
                TimeSpan.FromMilliseconds(50)))
            {
                return true;
            }
            _logger.Error("Exceeded timeout waiting for disconnection");
            return false;
        }

        private static VpnConnectionArgs ToConnectionArgs(RemoteConnectionSettings settings)
        {
            // A null input yields default args with no TriggerSource; Reconnect's guard keeps null
            // from reaching here through Connect.
            return settings == null
                ? new VpnConnectionArgs()
                : new VpnConnectionArgs
                {
                    Id = settings.Id,
                    Host = settings.Host,
                    Port = settings.Port,
                    Protocol = settings.Protocol,
                    Latency = settings.Latency,
                    TriggerSource = "Spotlight",
                };
        }

        private void CreateEventFeeds()
        {
            if (!_vpnApp.IsInstalled())
            {
                return;
            }
            // FromEventPattern binds by event name through reflection, so each string must match
            // an event on the service object, and a handler is attached per subscription.
            RegionsFeed = Observable
                .FromEventPattern<VpnRegionsEventArgs>(_vpnService, "RegionsChanged")
                .Select(p => p.EventArgs.Regions);

            TrafficFeed = Observable
                .FromEventPattern<VpnTrafficEventArgs>(_vpnService, "TrafficChanged")
                .Select(p => p.EventArgs.TrafficData);

            SelectedRegionFeed = Observable
                .FromEventPattern<VpnSelectedRegionEventArgs>(_vpnService, "SelectedRegionChanged")
                .Select(p => p.EventArgs.Id);

            // GetLicense is called once while the feeds are built, so every subscriber first
            // receives that same snapshot, then values from later LicenseChanged events.
            LicenseFeed = Observable
                .FromEventPattern<VpnLicenseEventArgs>(_vpnService, "LicenseChanged")
                .Select(p => VpnLicenseInfo.FromEventArgs(p.EventArgs))
                .StartWith(VpnLicenseInfo.FromResponse(_vpnService.GetLicense()));

            LatencyFeed = Observable
                .FromEventPattern<VpnLatencyEventArgs>(_vpnService, "LatencyChanged")
                .Select(p => p.EventArgs.LatencyData);

            DisconnectTimerFeed = Observable
                .FromEventPattern<VpnDisconnectTimerEventArgs>(_vpnService, "DisconnectTimerChanged")
                .Select(p => p.EventArgs.DisconnectTimer);
        }

        private bool IsDisconnected()
        {
            var connectionStatus = GetConnectionStatus();

            // A failed status query counts as not disconnected, so polling continues until
            // NotConnected is reported or the wait ends.
            if (connectionStatus == null)
            {
                return false;
            }
            return connectionStatus.Status == VpnConnectionStatus.NotConnected;
        }
    }
}
