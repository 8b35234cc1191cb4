/*
 * Converts a LicenseInformation into PaymentLicenseDetails. Unlike retrieval, it returns a plain
 * value, not a Maybe.
 */
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Spotlight.Common.Interface.Connect;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Renewal
{
    public interface IPaymentLicenseDetailsConverter
    {
        PaymentLicenseDetails Convert(LicenseInformation license);
    }
}
