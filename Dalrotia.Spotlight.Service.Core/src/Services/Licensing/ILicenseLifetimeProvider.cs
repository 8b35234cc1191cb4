/*
 * Declares building lifetime information from a LicenseInformation value.
 */
using Dalrotia.Acp.Resources.ConnectClient;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing
{
    public interface ILicenseLifetimeProvider
    {
        ILicenseLifetimeInformation GetLifetimeInformation(LicenseInformation license);
    }
}
