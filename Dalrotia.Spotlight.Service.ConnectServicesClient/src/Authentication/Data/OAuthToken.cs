/*
 * Token reply from the OAuth endpoint under its wire field names.
 */
using System.Net.Http.Headers;
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data
{
    [DataContract]
    public class OAuthToken
    {
        [DataMember(Name = "access_token")]
        public string AccessToken { get; set; }

        [DataMember(Name = "token_type")]
        public string TokenType { get; set; }

        [DataMember(Name = "refresh_token")]
        public string RefreshToken { get; set; }

        [DataMember(Name = "expires_in")]
        public int ExpiresIn { get; set; }

        [DataMember(Name = "login_url")]
        public string LoginUrl { get; set; }

        public AuthenticationHeaderValue ToAuthHeader()
        {
            // Null for a missing or blank access token, so no header is built. Otherwise the
            // scheme is the token type, e.g. "Bearer" followed by the token.
            return !string.IsNullOrWhiteSpace(AccessToken)
                ? new AuthenticationHeaderValue(TokenType, AccessToken)
                : null;
        }
    }
}
