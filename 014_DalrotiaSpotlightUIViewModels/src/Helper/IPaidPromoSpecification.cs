using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Spotlight.Common.Interface.Coordinates;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    /// <summary>
    /// License tests used for promo decisions.
    /// </summary>
    public interface IPaidPromoSpecification
    {
        bool IsPaidNotPrime(LicenseInformation license);
        bool IsMonthlyPrime(LicenseInformation license);
    }
}
