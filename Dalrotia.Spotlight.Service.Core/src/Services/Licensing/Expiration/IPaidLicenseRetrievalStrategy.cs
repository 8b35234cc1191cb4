/*
 * Declares retrieval of the last paid license, which may be absent.
 */
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Expiration
{
    public interface IPaidLicenseRetrievalStrategy
    {
        Maybe<LicenseInformation> GetLast();
    }
}
