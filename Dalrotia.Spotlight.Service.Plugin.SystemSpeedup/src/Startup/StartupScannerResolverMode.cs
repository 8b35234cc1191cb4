/*
 * Supplies the startup resolver-mode selector by configuring the shared ResolverModeSelector base
 * with global settings, license services and the SystemSpeedup component. It adds no members of
 * its own; StartupScannerResolver receives it as its mode selector.
 */
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Licensing;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Startup
{
    [ExportEx(typeof(IStartupScannerResolverMode))]
    public class StartupScannerResolverMode : ResolverModeSelector, IStartupScannerResolverMode
    {
        public StartupScannerResolverMode(IGlobalSettings settings, ILicenseProvider licenseService, ILicenseFeatureProvider licenseFeatureProvider) : base(settings, true, licenseService, Component.SystemSpeedup, licenseFeatureProvider)
        {
        }
    }
}
