/*
 * Contract with a single call that returns an AntivirusProductInformationResponse.
 */
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Response;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Services
{
    public interface IAntivirusProductInformationServiceBase
    {
        AntivirusProductInformationResponse GetEppProductInformation();
    }
}
