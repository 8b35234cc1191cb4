/*
 * Contract for creating an app instance from app info, or for updating the one for a device id and
 * creating it when absent.
 */
using System.Threading.Tasks;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Data;
using Dalrotia.Spotlight.Service.Core.AppInstances;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Authentication.Initialization.AppInstances
{
    internal interface IAppInstanceResourceManager
    {
        Task CreateAsync(AppInfo appInfo);

        Task UpdateOrCreateAsync(string deviceId, AppInfo appInfo);
    }
}
