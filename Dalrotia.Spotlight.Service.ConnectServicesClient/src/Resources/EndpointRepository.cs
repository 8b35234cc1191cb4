/*
 * Exports the library's endpoint repository to the container under IEndpointRepository, adding
 * nothing to it.
 */
using Dalrotia.Acp.Endpoints;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources
{
    [ExportEx(typeof(IEndpointRepository))]
    public class EndpointRepository : global::Dalrotia.Acp.Endpoints.EndpointRepository
    {
    }
}
