/*
 * Maps a license to payment details by copying its app id, runtime, devices limit and license id.
 * A null license is rejected by the guard, while a null App passes a null app id instead of
 * throwing.
 */
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Interface.Connect;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Renewal
{
    [ExportEx(typeof(IPaymentLicenseDetailsConverter))]
    public class PaymentLicenseDetailsConverter: IPaymentLicenseDetailsConverter
    {
        public PaymentLicenseDetails Convert(LicenseInformation license)
        {
            Guard.NotNull(license, nameof(license));

            return new PaymentLicenseDetails(license.App?.Id, license.Runtime, license.DevicesLimit, license.LicenseId);
        }
    }
}
