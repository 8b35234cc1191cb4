/*
 * Reads the user identifier from the UserId claim of an OAuth access token decoded as a JSON Web
 * Token. It returns an empty Maybe, after logging, when the payload is missing, when the claim is
 * null or empty, or when decoding throws.
 */
using System;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Claims;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication
{
    [ExportEx(typeof(IBackendUserIdProvider))]
    internal class BackendUserIdProvider : IBackendUserIdProvider
    {
        private readonly IJsonWebTokenDeserializer _jsonWebTokenDeserializer;
        
        private readonly ILogger _logger = LoggerFactory.GetLogger<BackendDeviceIdProvider>();

        public BackendUserIdProvider(IJsonWebTokenDeserializer jsonWebTokenDeserializer)
        {
            _jsonWebTokenDeserializer = jsonWebTokenDeserializer;
        }
        
        public Maybe<string> ExtractUserId(Data.OAuthToken token)
        {
            try
            {
                // A null deserialization result or a null Payload leaves payload null, which the
                // check below reports as "Payload is null". A null token throws here and is caught
                // below.
                var payload = _jsonWebTokenDeserializer.Deserialize<DataObjects.JwtPayload>(token.AccessToken)?.Payload;
                if(string.IsNullOrEmpty(payload?.UserId))
                {
                    var reason = payload == null ? "Payload is null" : "User is not set";
                    _logger.Error("Failed to extract UserId from the token: {Error}", reason);
                    return Maybe.None;
                }

                return Maybe.Some(payload.UserId);
            }
            catch(Exception ex)
            {
                _logger.Error(ex, "Failed to extract UserId from the token");
                return Maybe.None;
            }
        }
    }
}
