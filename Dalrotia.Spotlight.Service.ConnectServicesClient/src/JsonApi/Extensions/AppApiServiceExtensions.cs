/*
 * Fetches all apps whose prototype filter matches the given value and returns the resource list. A
 * failed request throws a JsonApiException that wraps the error result.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Secure;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Extensions
{
    public static class AppApiServiceExtensions
    {
        public static async Task<List<Resource<App>>> GetAllAppsAsync(
            this ISecureApiService<App> service,
            string prototype)
        {
            return (await service.GetAllAsync($"?filter[prototype]={prototype}"))
                .ValueOrThrow(err => new JsonApiException($"Unable to get app with prototype {prototype}", err))
                .Data;
        }
    }
}
