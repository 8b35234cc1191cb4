/*
 * Declares mapping a connect-client LicenseInformation to the NCP commands License type.
 */
using Dalrotia.Acp.Resources.ConnectClient;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers.Operations
{
    public interface ILicenseConverter
    {
        Dalrotia.Oxygen.Ncp.Commands.License Convert(LicenseInformation license);
    }
}
