/*
 * Exposes USB device arrivals and the USB notifier switch of the SDK's system-events component
 * under two interfaces. The constructor builds the component at once over the client cast to
 * EppClient. On failure it logs and subscribes to IEpSdkApi.Connected, and each later connection
 * retries until one succeeds and the handler unsubscribes. Until then the notifier getter and
 * setter find no instance and throw NotConnectedException inside Invoke.
 */
using System;

using Dalrotia.EndpointProtection;
using Dalrotia.Functional;

using Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk.Interfaces;
using Dalrotia.Spotlight.Common.Utils.Logging;

using DryIocAttributes;

using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk
{
    [ExportEx(typeof(ISystemEventsApi))]
    [ExportEx(typeof(ISystemEventsConfiguratorApi))]
    class SystemEventsApi : ISystemEventsApi, ISystemEventsConfiguratorApi
    {
        private readonly IEpSdkApi _epSdkApi;
        private readonly IEpSdkClient _epSdkClient;
        private ISystemEvents _systemEvents;
        private readonly ILogger _logger = LoggerFactory.GetLogger<SystemEventsApi>(Component.PluginAntivirusService);

        public SystemEventsApi(IEpSdkApi epSdkApi, IEpSdkClient epSdkClient)
        {
            _epSdkApi = epSdkApi;
            _epSdkClient = epSdkClient;
            _systemEvents = CreateInstance().Match(
                instance => instance,
                error =>
                {
                    // The reconnect handler is subscribed only when the first creation fails, so a
                    // successful constructor leaves Connected untouched.
                    _epSdkApi.Connected += OnConnected;
                    error.Log(_logger, "Failed to create SystemEvents instance.");
                    return null;
                });
        }

        public event EventHandler<Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.UsbDevice> UsbDeviceAttached;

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

        private void OnDeviceArrival(object sender, Dalrotia.EndpointProtection.UsbDeviceItem e)
        {
            // Copies the SDK device item into the common UsbDevice type, turning the serial number
            // into its string form, so subscribers never see the SDK type.
            var usbDevice = new Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.UsbDevice()
            {
                RootPath = e.RootPath,
                VolumeName = e.VolumeName,
                FileSystem = e.FileSystem,
                SerialNumber = e.SerialNumber.ToString()
            };
            UsbDeviceAttached?.Invoke(this, usbDevice);
        }

        private Result<ISystemEvents, EpSdkError> CreateInstance()
        {
            return _epSdkApi.Invoke<ISystemEvents>(() =>
            {
                // Hooks OnDeviceArrival before returning, so every created instance, including one
                // created on reconnect, forwards its arrivals.
                var systemEvents = new SystemEvents((EppClient)_epSdkClient);
                systemEvents.DeviceArrival += OnDeviceArrival;
                return systemEvents;
            });
        }
        
        private void OnConnected(object sender, EventArgs e)
        {
            _systemEvents = CreateInstance().Match(
                instance =>
                {
                    _epSdkApi.Connected -= OnConnected;
                    return instance;
                },
                error =>
                {
                    // The Connected subscription stays in place on failure, so the next connection
                    // tries again.
                    error.Log(_logger, "Failed to create SystemEvents instance");
                    return null;
                });
        }

        private ISystemEvents SystemEventsInstance => _systemEvents ?? throw new NotConnectedException();
    }
}
