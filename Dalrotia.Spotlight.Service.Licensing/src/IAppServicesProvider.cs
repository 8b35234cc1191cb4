/*
 * Looks up the service ids that belong to an app id, asynchronously.
 */
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.Licensing
{
    public interface IAppServicesProvider
    {
        Task<string[]> GetServiceIdsAsync(string appId);
    }
}
