/*
 * Serializable form of a token container, carrying the expiration date as text instead of a
 * DateTime.
 */
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data
{
    [DataContract]
    internal class OAuthTokenContainerDto
    {
        [DataMember]
        public OAuthToken Token { get; set; }

        [DataMember]
        public string ExpirationDate { get; set; }
    }
}
