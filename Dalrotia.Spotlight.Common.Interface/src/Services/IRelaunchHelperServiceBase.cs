/*
 * Restarts the service alone, or the service together with applications, reporting only a status.
 */
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Common.Interface.Services
{
    public interface IRelaunchHelperServiceBase
    {
        DefaultResponse RelaunchServiceAndApplications();
        DefaultResponse RelaunchService();
    }
}
