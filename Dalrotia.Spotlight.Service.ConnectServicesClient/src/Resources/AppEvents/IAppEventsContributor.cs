/*
 * Accepts one app event resource and contributes it asynchronously; the returned task completes
 * without a result value.
 */
using System.Threading.Tasks;
using Dalrotia.Acp.Resources.Common;
using Dalrotia.Functional;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.AARRR;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.AppEvents
{
    internal interface IAppEventsContributor
    {
        Task ContributeAsync(Resource<AppEvent> appEvent);
    }
}
