/*
 * Registers with DryIoc as the legacy module-availability factory. Each Create call returns a new
 * AntivirusProtectionModulesAvailability over the injected license provider, and each such
 * instance subscribes to that provider's updates.
 */
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Legacy
{
  [ExportEx(typeof(ILegacyProtectionModulesAvailabilityFactory))]
  public class LegacyProtectionModulesAvailabilityFactory : ILegacyProtectionModulesAvailabilityFactory
  {
    private readonly ILicenseFeatureProvider _licenseFeatureProvider;

    public LegacyProtectionModulesAvailabilityFactory(ILicenseFeatureProvider licenseFeatureProvider)
    {
      _licenseFeatureProvider = licenseFeatureProvider;
    }

    public IProtectionModulesAvailability Create()
    {
      return new AntivirusProtectionModulesAvailability(_licenseFeatureProvider);
    }
  }
}
