/*
 * Registers or refreshes this device with the backend using services bound to a given token.
 * Before the new device is posted, experiments switch to the local one when an active experiment
 * id and group are both set; the device itself is built by IDeviceFactory. The update path does
 * the same write for the device id carried in the token. On success the response's extra
 * attributes go to the experiment synchronizer, and on failure a JsonApiException is thrown.
 */
using System.Threading.Tasks;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Spotlight.Common.Interface.Experiments;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Secure;
using Dalrotia.Spotlight.Service.Core.Devices;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Initialization
{
    [ExportEx(typeof(IDeviceInfoInitializer))]
    internal class DeviceInfoInitializer : IDeviceInfoInitializer
    {
        private readonly IDeviceFactory _deviceFactory;
        private readonly ISecureApiServiceFactory _apiServiceFactory;
        private readonly IBackendDeviceIdProvider _backendDeviceIdProvider;
        private readonly IExperimentSynchronizer _experimentSynchronizer;
        private readonly IActiveExperiment _activeExperiment;
        private readonly ILogger _logger = LoggerFactory.GetLogger<DeviceInfoInitializer>();

        public DeviceInfoInitializer(
            IDeviceFactory deviceFactory,
            ISecureApiServiceFactory apiServiceFactory, 
            IBackendDeviceIdProvider backendDeviceIdProvider,
            IExperimentSynchronizer experimentSynchronizer,
            IActiveExperiment activeExperiment)
        {
            _deviceFactory = deviceFactory;
            _apiServiceFactory = apiServiceFactory;
            _backendDeviceIdProvider = backendDeviceIdProvider;
            _experimentSynchronizer = experimentSynchronizer;
            _activeExperiment = activeExperiment;
        }

        public async Task InitializeNewDeviceAsync(OAuthToken token)
        {
            // Both id and group must be non-blank; if either is empty or whitespace, the
            // synchronizer is left as it is. This step runs before the create request, so the
            // switch happens ahead of UpdateExperimentData.
            if (!string.IsNullOrWhiteSpace(_activeExperiment.Id)
                && !string.IsNullOrWhiteSpace(_activeExperiment.Group))
            {
                _experimentSynchronizer.UseLocalExperiment();
            }

            var device = _deviceFactory.Create();

            // The service is created on each call from the given token rather than kept in a
            // field.
            var result = await _apiServiceFactory.CreateForFixedToken<Device>(token)
                .CreateAsync(device);

            result.Match(
                document =>
                {
                    _logger.Debug("Create device successful.");
                    // Null-conditional access passes null to UpdateExperimentData when the
                    // response lacks data or attributes.
                    _experimentSynchronizer.UpdateExperimentData(document?.Data?.Attributes?.Others);
                },
                err =>
                {
                    throw new JsonApiException("Failed to create device", err);
                }
            );
        }

        public async Task UpdateExistingDeviceAsync(OAuthToken token)
        {
            // If the token yields no device id, nothing is sent and the task completes without
            // error.
            var maybeBackendDeviceId = _backendDeviceIdProvider.ExtractDeviceId(token);

            await maybeBackendDeviceId.Match(
                deviceId =>
                {
                    var service = _apiServiceFactory.CreateForFixedToken<Device>(token);
                    return UpdateDeviceAsync(service, deviceId);
                },
                () => Task.CompletedTask);
        }

        private async Task UpdateDeviceAsync(ISecureApiService<Device> deviceService, string deviceId)
        {
            // The whole device body comes from the factory on each update, the same way as on
            // creation.
            var device = _deviceFactory.Create();

            var result = await deviceService.UpdateAsync(deviceId, device);

            result.Match(
                document =>
                {
                    _logger.Debug("Update device successful.");
                    _experimentSynchronizer.UpdateExperimentData(document?.Data?.Attributes?.Others);
                },
                err =>
                {
                    throw new JsonApiException("Failed to update device", err);
                }
            );
        }
    }
}
