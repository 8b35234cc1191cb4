/*
 * Builds a LicenseInformation from an app and a license base object.
 */
using Dalrotia.Acp.Resources.Common;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Acp.Resources.ConnectServices;

namespace Dalrotia.Spotlight.Service.Licensing
{
    public interface ILicenseInformationFactory
    {
        LicenseInformation Create(App app, LicenseBase license);
    }
}
