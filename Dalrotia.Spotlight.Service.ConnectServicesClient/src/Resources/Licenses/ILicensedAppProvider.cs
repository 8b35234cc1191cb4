/*
 * Fetches all licensed apps asynchronously and returns them as a mutable List.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.Licenses
{
    public interface ILicensedAppProvider
    {
        Task<List<LicensedApp>> GetAllAsync();
    }
}
