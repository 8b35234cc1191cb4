/*
 * Patches a collection of license information asynchronously; because the parameter is an
 * ICollection, an implementer can change it in place.
 */
using Dalrotia.Acp.Resources.ConnectClient;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Licensing
{
    public interface IAvLicensePatcher
    {
        Task PatchAsync(ICollection<LicenseInformation> licenses);
    }
}
