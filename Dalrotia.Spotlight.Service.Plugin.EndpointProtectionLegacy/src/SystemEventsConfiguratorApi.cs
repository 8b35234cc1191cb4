/*
 * Exposes the USB notifier flag of an SDK SystemEvents object, created lazily on first use, with
 * each read and write run through the SDK invoke wrapper. If the first creation fails, the Lazy
 * caches the null result, so every access throws NotConnectedException. The Connected handler then
 * swaps in a fresh Lazy that retries creation on the next access.
 */
using System;
using Dalrotia.EndpointProtection;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.EndpointProtectionLegacy
{
    internal class SystemEventsConfiguratorApi : ISystemEventsConfiguratorApi
    {
        private readonly IEpSdkApi _epSdkApi;
        private readonly IEpSdkClient _epSdkClient;
        /// <summary>
        /// Not readonly because OnConnected replaces it; a Lazy that produced null keeps returning
        /// null, so replacing it is the only way to retry.
        /// </summary>
        private Lazy<ISystemEvents> _systemEvents;

        private readonly ILogger _logger = LoggerFactory.GetLogger<SystemEventsConfiguratorApi>(Component.PluginLegacy);

        public SystemEventsConfiguratorApi(IEpSdkApi epSdkApi, IEpSdkClient epSdkClient)
        {
            _epSdkApi = epSdkApi;
            _epSdkClient = epSdkClient;
            _systemEvents = new Lazy<ISystemEvents>(() => CreateInstance().Match(
                instance => instance,
                error =>
                {
                    // Subscribed only on this first failure, and it stays subscribed until a later
                    // creation succeeds.
                    _epSdkApi.Connected += OnConnected;
                    error.Log(_logger, "Failed to create SystemEvents instance.");
                    return null;
                }));
        }
        public Result<bool, EpSdkError> SetUsbNotifier(bool enabled)
        {
            return _epSdkApi.Invoke(() =>
            {
                SystemEventsInstance.UsbNotifierActive = enabled;
                return true;
            });
        }

        public Result<bool, EpSdkError> GetUsbNotifier()
        {
            return _epSdkApi.Invoke(() => SystemEventsInstance.UsbNotifierActive);
        }

        private Result<ISystemEvents, EpSdkError> CreateInstance()
        {
            return _epSdkApi.Invoke<ISystemEvents>(() => new SystemEvents((EppClient)_epSdkClient));
        }

        private void OnConnected(object sender, EventArgs e)
        {
            // Creation waits for the next Get or Set call instead of running here. If that attempt
            // also fails, the handler stays attached and the next Connected event builds another
            // Lazy.
            _systemEvents = new Lazy<ISystemEvents>(() => CreateInstance().Match(
                instance =>
                {
                    _epSdkApi.Connected -= OnConnected;
                    return instance;
                },
                error =>
                {
                    error.Log(_logger, "Failed to create SystemEvents instance");
                    return null;
                }));
        }

        private ISystemEvents SystemEventsInstance => _systemEvents.Value ?? throw new NotConnectedException();
    }
}
