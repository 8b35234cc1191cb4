/*
 * A source of license information that takes no arguments; the result may hold no license.
 */
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Trial
{
    public interface ITriggerLicenseProvider
    {
        Maybe<LicenseInformation> GetLicense();
    }
}
