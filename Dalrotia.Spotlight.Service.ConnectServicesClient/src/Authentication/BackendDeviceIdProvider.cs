/*
 * Reads the device identifier from the DeviceId claim of an OAuth access token decoded as a JSON
 * Web Token. GetDeviceIdAsync fetches the current token from the token provider and passes it to
 * ExtractDeviceId, which can also be called directly with a token already in hand. Both report
 * failure by logging it and returning an empty Maybe instead of throwing.
 */
using System;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Claims;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication
{
    [ExportEx(typeof(IBackendDeviceIdProvider))]
    internal class BackendDeviceIdProvider : IBackendDeviceIdProvider
    {
        private readonly IJsonWebTokenDeserializer _jsonWebTokenDeserializer;
        /// <summary>
        /// Resolved only when GetDeviceIdAsync first reads Value, so constructing this class does
        /// not create the token provider.
        /// </summary>
        private readonly Lazy<IOAuthTokenProvider> _authTokenProvider;
        
        private readonly ILogger _logger = LoggerFactory.GetLogger<BackendDeviceIdProvider>();

        public BackendDeviceIdProvider(IJsonWebTokenDeserializer jsonWebTokenDeserializer, Lazy<IOAuthTokenProvider> authTokenProvider)
        {
            _jsonWebTokenDeserializer = jsonWebTokenDeserializer;
            _authTokenProvider        = authTokenProvider;
        }

        public async Task<Maybe<string>> GetDeviceIdAsync()
        {
            var token = await _authTokenProvider.Value.GetTokenAsync();
            return ExtractDeviceId(token);
        }

        public Maybe<string> ExtractDeviceId(Data.OAuthToken token)
        {
            try
            {
                // The ?. steps route a null deserialization result into the empty-payload branch
                // below. A null token throws here and ends in the catch, which also returns None.
                var payload = _jsonWebTokenDeserializer.Deserialize<DataObjects.JwtPayload>(token.AccessToken)?.Payload;
                if(string.IsNullOrEmpty(payload?.DeviceId))
                {
                    var reason = payload == null ? "Payload is null" : "DeviceId is not set";
                    _logger.Error("Failed to extract DeviceId from the token: {Error}", reason);
                    return Maybe.None;
                }

                return Maybe.Some(payload.DeviceId);
            }
            catch(Exception ex)
            {
                _logger.Error(ex, "Failed to extract DeviceId from the token");
                return Maybe.None;
            }
        }
    }
}
