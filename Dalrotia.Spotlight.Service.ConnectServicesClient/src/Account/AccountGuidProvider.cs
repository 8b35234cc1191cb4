/*
 * Reads the current access token, if one is held, and decodes it as a JSON web token to pull out
 * the account GUID. Any exception along the way is logged and turned into an empty string, so
 * callers never see one from this method.
 */
using System;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication;
using Dalrotia.Spotlight.Service.ConnectServicesClient.DataObjects;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Claims;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Account
{
    [ExportEx(typeof(IAccountGuidProvider))]
    internal class AccountGuidProvider : IAccountGuidProvider
    {
        private readonly IReadOnlyOAuthTokenProvider _tokenProvider;
        private readonly ILogger _logger = LoggerFactory.GetLogger<AccountGuidProvider>();
        private readonly IJsonWebTokenDeserializer _jsonWebTokenDeserializer;

        public AccountGuidProvider(IReadOnlyOAuthTokenProvider tokenProvider, IJsonWebTokenDeserializer jsonWebTokenDeserializer)
        {
            _tokenProvider = tokenProvider;
            _jsonWebTokenDeserializer = jsonWebTokenDeserializer;
        }

        public string GetAccountGuid()
        {
            try
            {
                string token = _tokenProvider.GetToken().Select(t => t.AccessToken).ValueOrDefault();
                // An absent or empty token returns an empty string without decoding. A decoded
                // result with no payload yields null, not an empty string.
                return string.IsNullOrEmpty(token) ? string.Empty : _jsonWebTokenDeserializer.Deserialize<JwtPayload>(token)?.Payload?.AccountGuid;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Failed to get account guid from access token");
                return string.Empty;
            }
        }
    }
}
