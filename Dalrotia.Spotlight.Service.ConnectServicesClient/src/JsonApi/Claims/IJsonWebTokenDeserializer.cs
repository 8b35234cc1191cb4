/*
 * Decodes an encoded token string into a JsonWebToken whose payload type, restricted to classes,
 * the caller chooses.
 */
namespace Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Claims
{
    internal interface IJsonWebTokenDeserializer
    {
        JsonWebToken<TPayload> Deserialize<TPayload>(string jwtEncoded) where TPayload : class;
    }
}
