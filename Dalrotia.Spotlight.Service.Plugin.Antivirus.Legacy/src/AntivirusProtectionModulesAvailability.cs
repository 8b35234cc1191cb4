/*
 * Reports which antivirus modules the legacy product can offer. Real-time protection and the
 * quarantine manager are always available, computer and system scans only while the license has
 * the FileScan feature, and any other module never. License updates are re-raised as this object's
 * Updated event with the original sender and arguments, so subscribers can query availability
 * again.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Legacy
{
  public class AntivirusProtectionModulesAvailability : IProtectionModulesAvailability
  {
    private readonly ILicenseFeatureProvider _licenseFeatureProvider;

    public AntivirusProtectionModulesAvailability(ILicenseFeatureProvider licenseFeatureProvider)
    {
      _licenseFeatureProvider = licenseFeatureProvider;

      _licenseFeatureProvider.Updated += (sender, args) => Updated?.Invoke(sender, args);
    }

    public event EventHandler Updated;

    public bool IsAvailable(AntivirusModule module)
    {
      switch (module)
      {
        case AntivirusModule.RealTimeProtection:
        case AntivirusModule.QuarantineManager:
          return true;
        case AntivirusModule.ComputerScan:
        case AntivirusModule.SystemScanner:
          return _licenseFeatureProvider.HasFeature(LicenseFeature.FileScan);
      }

      return false;
    }
  }
}
