/*
 * Request body for the token endpoint, with each property mapped to its snake_case wire name such
 * as grant_type or refresh_token; an unset field stays null.
 */
using System.Runtime.Serialization;
using Dalrotia.Spotlight.Common.Utils;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data
{
    [DataContract]
    internal class OAuthRequest
    {
        [DataMember(Name = "grant_type")]
        public string GrantType { get; set; }

        [DataMember(Name = "code")]
        public string Code { get; set; }

        [DataMember(Name = "client_id")]
        public string ClientId { get; set; }

        [DataMember(Name = "refresh_token")]
        public string RefreshToken { get; set; }

        [DataMember(Name = "hardware_id")]
        public string HardwareId { get; set; }
    }
}
