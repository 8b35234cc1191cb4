/*
 * Classifies a license for promotions as paid but not Prime, or as monthly Prime.
 */
using Dalrotia.Acp.Resources.ConnectClient;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    public interface IPaidPromoSpecification
    {
        bool IsPaidNotPrime(LicenseInformation license);
        bool IsMonthlyPrime(LicenseInformation license);
    }
}
