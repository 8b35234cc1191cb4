/*
 * Turns SDK USB device-arrival notifications into UsbDeviceAttached events that carry plugin
 * UsbDevice values. The SDK object is created eagerly in the constructor. If that fails, creation
 * is retried on each Connected event of the API until it succeeds, and then the handler
 * unsubscribes.
 */
using System;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.EndpointProtection;
using Dalrotia.Functional;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.EndpointProtectionLegacy
{
    internal class SystemEventsApi : ISystemEventsApi
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<SystemEventsApi>();

        private readonly IEpSdkApi _epSdkApi;
        private readonly IEpSdkClient _epSdkClient;
        /// <summary>
        /// Replaced by OnConnected; holds null while creation has failed.
        /// </summary>
        private ISystemEvents _systemEvents;

        public SystemEventsApi(IEpSdkApi epSdkApi, IEpSdkClient epSdkClient)
        {
            _epSdkApi = epSdkApi;
            _epSdkClient = epSdkClient;
            _systemEvents = CreateInstance().Match(instance => instance,
                error =>
                {
                    _epSdkApi.Connected += OnConnected;
                    error.Log(_logger, "Failed to create SystemEvents instance.");
                    return null;
                });
        }

        public event EventHandler<UsbDevice> UsbDeviceAttached;

        private void OnDeviceArrival(object sender, UsbDeviceItem e)
        {
            // The SDK serial number is turned into text with ToString, so its format follows that
            // type's default formatting.
            var usbDevice = new UsbDevice
            {
                RootPath = e.RootPath,
                VolumeName = e.VolumeName,
                FileSystem = e.FileSystem,
                SerialNumber = e.SerialNumber.ToString(),
            };
            // Unlike the scanner adapter, this passes itself as the sender, not the SDK instance.
            UsbDeviceAttached?.Invoke(this, usbDevice);
        }

        private Result<ISystemEvents, EpSdkError> CreateInstance()
        {
            return _epSdkApi.Invoke(() =>
            {
                var instance = new SystemEvents((EppClient) _epSdkClient);
                // Because the subscription happens inside the factory, device events come only
                // from a successfully created instance.
                instance.DeviceArrival += OnDeviceArrival;
                return (ISystemEvents) instance;
            });
        }

        private void OnConnected(object sender, EventArgs e)
        {
            _systemEvents = CreateInstance().Match(instance =>
                {
                    _epSdkApi.Connected -= OnConnected;
                    return instance;
                },
                error =>
                {
                    error.Log(_logger, "Failed to create SystemEvents instance");
                    return null;
                });
        }
    }
}
