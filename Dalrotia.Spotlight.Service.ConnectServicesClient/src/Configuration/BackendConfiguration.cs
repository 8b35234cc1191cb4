/*
 * Builds the backend endpoint URIs once, at construction, from the domain provider's backend
 * domain. They are the api subdomain over HTTPS, the bare domain with /v1 over HTTPS, and the acns
 * subdomain over secure WebSocket.
 */
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Configuration
{
    [ExportEx(typeof(IBackendConfiguration))]
    internal class BackendConfiguration : IBackendConfiguration
    {
        public BackendConfiguration(Common.Utils.Configuration.IDomainProvider domainProvider)
        {
            var domain = domainProvider.BackendDomain;
            
            BaseUri   = new System.Uri( $"https://api.{domain}");
            BaseV1Uri = new System.Uri($"https://{domain}/v1");
            AcnsUri   = new System.Uri($"wss://acns.{domain}");
        }

        public System.Uri BaseUri { get; }
        
        public System.Uri BaseV1Uri { get; }

        public System.Uri AcnsUri { get; }
    }
}
