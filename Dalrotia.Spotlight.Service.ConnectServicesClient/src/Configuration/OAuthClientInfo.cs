/*
 * Supplies fixed OAuth client identity values: a partner identifier, a client identifier and a
 * client secret.
 */
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Configuration
{
    [ExportEx(typeof(IOAuthClientInfo))]
    public class OAuthClientInfo : IOAuthClientInfo
    {
        public string PartnerId { get; } = "dalrotia";

        public string ClientId { get; } = "<client-id>";

        public string ClientSecret { get; } = "<client-secret>";
    }
}
