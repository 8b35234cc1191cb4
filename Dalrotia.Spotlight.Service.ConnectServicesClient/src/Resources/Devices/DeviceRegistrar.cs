/*
 * Unregisters this device from the backend. It sends a JSON-RPC "deviceUninstall" request to the
 * v1 base URI. The request carries the local device id, the partner id, and the current access
 * token when one exists.
 */
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Configuration;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest;
using Dalrotia.Spotlight.Service.Core.Devices;
using Dalrotia.Spotlight.Service.Core.Devices.Common;
using DryIocAttributes;
using System.Net.Http;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.Devices
{
    [ExportEx(typeof(IDeviceRegistrar))]
    public class DeviceRegistrar : IDeviceRegistrar
    {
        private readonly IDeviceInformation _deviceInformation;
        private readonly IReadOnlyOAuthTokenProvider _tokenProvider;
        private readonly IOAuthClientInfo _authClientInfo;
        private readonly IRestClient _restClient;
        private readonly IBackendConfiguration _backendConfiguration;

        public DeviceRegistrar(
            IDeviceInformation deviceInformation,
            IReadOnlyOAuthTokenProvider tokenProvider,
            IOAuthClientInfo authClientInfo,
            IRestClient restClient,
            IBackendConfiguration backendConfiguration)
        {
            _deviceInformation = deviceInformation;
            _tokenProvider = tokenProvider;
            _authClientInfo = authClientInfo;
            _restClient = restClient;
            _backendConfiguration = backendConfiguration;
        }

        public Task UnregisterDeviceAsync()
        {
            // Nothing is built until the method is called, so the token and ids are read at that
            // moment.
            return _restClient.SendAsync<UnregisterDeviceRequest, string>(
                HttpMethod.Post,
                _backendConfiguration.BaseV1Uri,
                CreateRequest(),
                null);
        }

        private UnregisterDeviceRequest CreateRequest()
        {
            // With no token available, the access token is null. UnregisterDeviceParams also turns
            // an empty string into null, so both cases send a null token.
            var token = _tokenProvider.GetToken().Select(t => t.AccessToken).ValueOrDefault();
            return new UnregisterDeviceRequest(
                _deviceInformation.DeviceId,
                _authClientInfo.PartnerId,
                token);
        }
    }
}
