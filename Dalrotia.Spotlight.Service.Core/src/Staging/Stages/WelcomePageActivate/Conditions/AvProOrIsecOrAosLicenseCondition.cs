/*
 * Met when the main license is a fallback free license, or a pro license of the AvPro, Isec or Aos
 * kind.
 */
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Service.Licensing;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.WelcomePageActivate.Conditions
{
    [ExportEx(typeof(IAvProOrIsecOrAosLicenseCondition))]
    internal sealed class AvProOrIsecOrAosLicenseCondition : IAvProOrIsecOrAosLicenseCondition
    {
        private readonly ILicenseProvider _licenseProvider;

        public AvProOrIsecOrAosLicenseCondition(ILicenseProvider licenseProvider)
        {
            _licenseProvider = licenseProvider;
        }

        public bool IsMet()
        {
            var license = _licenseProvider.GetMainLicense();
            return license.IsFallbackFree() || IsPro(license);
        }

        private static bool IsPro(LicenseInformation license)
        {
            // Being pro alone is not enough: a pro license of any other kind fails, as does an
            // AvPro license that is not pro.
            return license.IsPro() && (license.IsAvPro() || license.IsIsec() || license.IsAos());
        }
    }
}
