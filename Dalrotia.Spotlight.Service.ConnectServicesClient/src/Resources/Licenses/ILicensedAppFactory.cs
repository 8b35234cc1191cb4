/*
 * Builds a LicensedApp asynchronously from an app instance resource; the result is a Maybe, so
 * some instances yield no app.
 */
using System.Threading.Tasks;
using Dalrotia.Acp.Messages.JsonApi;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Resources.Licenses
{
    public interface ILicensedAppFactory
    {
        Task<Maybe<LicensedApp>> CreateAsync(Resource<AppInstance> appInstance);
    }
}
