/*
 * Classifies a license for promotions. IsPaidNotPrime needs a Pro license that also carries at
 * least one of six product flags. IsMonthlyPrime needs a Prime license whose subscription type
 * equals "monthly" exactly, with case-sensitive comparison.
 */
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Spotlight.Common.Interface.Connect;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    [ExportEx(typeof(IPaidPromoSpecification))]
    public class PaidPromoSpecification : IPaidPromoSpecification
    {
        public bool IsPaidNotPrime(LicenseInformation license) => license.IsPro() && (license.IsAvPro() || license.IsIsec() || license.IsAos() || license.IsVpnPro() || license.IsSpeedupPro() || license.IsUpdaterPro());

        public bool IsMonthlyPrime(LicenseInformation license)
            => license.IsPrime() && license.SubscriptionType == "monthly";
    }
}
