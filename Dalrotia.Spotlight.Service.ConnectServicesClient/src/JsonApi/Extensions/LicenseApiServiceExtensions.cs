/*
 * Requests licenses for a prototype with the best_expiration filter set. A failed request throws a
 * JsonApiException; otherwise the first license in the result is returned, or none if the result
 * is empty.
 */
using System.Threading.Tasks;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Acp.Resources.ConnectServices;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Secure;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Extensions
{
    public static class LicenseApiServiceExtensions
    {
        public static async Task<Maybe<Resource<License>>> GetBestLicenseAsync(
            this ISecureApiService<License> service,
            string prototype)
        {
            var response = await service.GetAllAsync($"?filter[app.service]={prototype}&filter[best_expiration]=1");
            return response.ValueOrThrow(err => new JsonApiException("Unable to get best license", err)).Data.FirstOrNone();
        }
    }
}
