/*
 * Supplies three string credentials: a partner id, a client id and a client secret.
 */
namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Configuration
{
    public interface IOAuthClientInfo
    {
        string PartnerId { get; }
        string ClientId { get; }
        string ClientSecret { get; }
    }
}
