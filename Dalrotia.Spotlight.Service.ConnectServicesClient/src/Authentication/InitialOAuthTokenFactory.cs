/*
 * Builds the default Basic OAuth token from the injected client info: partner id, client id and
 * secret are joined into one string, which the injected converter turns into Base64 as the token's
 * access value. The class is exported to DryIoc under IInitialOAuthTokenFactory.
 */
using Dalrotia.Common.Utils;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Configuration;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication
{
    [ExportEx(typeof(IInitialOAuthTokenFactory))]
    internal class InitialOAuthTokenFactory : IInitialOAuthTokenFactory
    {
        private readonly IOAuthClientInfo _clientInfo;
        private readonly IBase64Converter _base64Converter;

        public InitialOAuthTokenFactory(IOAuthClientInfo clientInfo, IBase64Converter base64Converter)
        {
            _clientInfo = clientInfo;
            _base64Converter = base64Converter;
        }

        /// <summary>
        /// Builds the client-credentials Basic token. The string has the form
        /// "partner/client:secret" and is then Base64-encoded.
        /// </summary>
        public OAuthToken GetDefaultAuthToken()
        {
            // The client info values are read again on each call and are not kept by this class,
            // so every call builds a new token from their current values.
            var accessTokenString = $"{_clientInfo.PartnerId}/{_clientInfo.ClientId}:{_clientInfo.ClientSecret}";
            var defaultToken = new OAuthToken
            {
                TokenType = "Basic",
                AccessToken = _base64Converter.ToBase64(accessTokenString)
            };

            return defaultToken;
        }
    }
}
