/*
 * Converts a token container to and from its serializable form, whose expiration date is kept as
 * text.
 */
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication
{
    internal interface IOAuthTokenContainerConverter
    {
        OAuthTokenContainer FromDto(OAuthTokenContainerDto dto);

        OAuthTokenContainerDto ToDto(OAuthTokenContainer container);
    }
}
