/*
 * Chooses which module availability implementation to hand out. When the protection SDK is not
 * installed, it defers to the legacy factory; otherwise it builds an
 * EndpointProtectionModulesAvailability from the license feature provider and the active
 * experiment.
 */
using System;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Experiments;
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.EpModules;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Common
{
    public class ProtectionModuleAvailabilityFactory
    {
        private readonly IEndpointProtectionInfo _endpointProtectionInfo;
        private readonly ILicenseFeatureProvider _licenseFeatureProvider;
        private readonly IActiveExperiment _activeExperiment;
        /// <summary>
        /// Held as Lazy, so the legacy factory is resolved only when Create takes the legacy path.
        /// </summary>
        private readonly Lazy<ILegacyProtectionModulesAvailabilityFactory> _legacyProtectionModulesAvailabilityFactory;
        
        public ProtectionModuleAvailabilityFactory(IEndpointProtectionInfo endpointProtectionInfo,
            ILicenseFeatureProvider licenseFeatureProvider, IActiveExperiment activeExperiment,
            Lazy<ILegacyProtectionModulesAvailabilityFactory> legacyProtectionModulesAvailabilityFactory)
        {
            _endpointProtectionInfo = endpointProtectionInfo;
            _licenseFeatureProvider = licenseFeatureProvider;
            _activeExperiment = activeExperiment;
            _legacyProtectionModulesAvailabilityFactory = legacyProtectionModulesAvailabilityFactory;
        }

        /// <summary>
        /// Marked as an export with the ExportEx attribute from DryIocAttributes; each call on the
        /// SDK path builds a new instance.
        /// </summary>
        [ExportEx]
        public IProtectionModulesAvailability Create()
        {
            // The installation flag is read on every call, so the choice follows its value at that
            // moment.
            if (!_endpointProtectionInfo.IsProtectionSdkInstalled)
            {
                return _legacyProtectionModulesAvailabilityFactory.Value.Create();
            }
            
            IProtectionModulesAvailability protectionModulesAvailability = new EndpointProtectionModulesAvailability(
                _licenseFeatureProvider, _activeExperiment);
            return protectionModulesAvailability;
        }
    }
}
