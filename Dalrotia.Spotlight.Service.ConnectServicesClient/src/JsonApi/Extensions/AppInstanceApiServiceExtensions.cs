/*
 * Looks up the app instance for one device and prototype by filtering on both the device and
 * app.service fields. A failed request throws the exception built from the error; otherwise the
 * first match is returned, or none when nothing matches.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Secure;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi.Extensions
{
    public static class AppInstanceApiServiceExtensions
    {
        public static async Task<Maybe<Resource<AppInstance>>> GetAppInstanceAsync(
            this ISecureApiService<AppInstance> service,
            string deviceId,
            string prototype)
        {
            // This query has a leading "?", like the other filter helpers.
            IEnumerable<Resource<AppInstance>> appInstances = (await service.GetAllAsync($"?filter[device]={deviceId}&filter[app.service]={prototype}"))
                .ValueOrThrow(err => err.ToException($"Unable to get app instance for prototype {prototype} and device {deviceId}")).Data;
            // Any matches beyond the first are ignored.
            return appInstances.FirstOrNone();
        }
    }
}
