/*
 * Exports a registry-checkup mode selector to the container, appended beside any existing exports
 * of the same interface; all mode logic comes from ResolverModeSelector, which gets the settings,
 * license data and Checkup component.
 */
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Service.Licensing;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Registry
{
    /// <summary>
    /// Mode selector for registry checkup, built on license and settings data.
    /// </summary>
    [ExportEx(typeof(IRegistryScannerResolverMode), IfAlreadyExported.AppendNotKeyed)]
    public class RegistryScannerResolverMode : ResolverModeSelector, IRegistryScannerResolverMode
    {
        /// <summary>
        /// Only forwards its dependencies, fixing the component to Checkup and the base's boolean
        /// argument to false.
        /// </summary>
        public RegistryScannerResolverMode(IGlobalSettings settings, ILicenseProvider licenseService, ILicenseFeatureProvider licenseFeatureProvider)
            : base(settings, false, licenseService, Component.Checkup, licenseFeatureProvider)
        {
        }
    }
}
