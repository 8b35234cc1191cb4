/*
 * Decides which antivirus modules are offered: scanner and quarantine unconditionally, real-time
 * protection only with the antimalware license feature or an allow-listed experiment id and group.
 * License changes are re-raised as Updated so subscribers can query availability again.
 */
using System;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Experiments;
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EpModules
{
    public class EndpointProtectionModulesAvailability : IProtectionModulesAvailability
    {
        private static readonly string[] ValidEndpointProtectionExperimentIds = { "spotlightep1" };
        
        private static readonly string[] ValidEndpointProtectionExperimentGroups = { "release", "producttest" };
        
        private readonly ILicenseFeatureProvider _licenseFeatureProvider;
        private readonly IActiveExperiment _activeExperiment;

        public EndpointProtectionModulesAvailability(ILicenseFeatureProvider licenseFeatureProvider, IActiveExperiment activeExperiment)
        {
            _licenseFeatureProvider = licenseFeatureProvider;
            _activeExperiment = activeExperiment;
            // Forwards the provider's sender and args unchanged; experiment state is read on each
            // query instead.
            _licenseFeatureProvider.Updated += (sender, args) => Updated?.Invoke(sender, args);
        }
        
        public event EventHandler Updated;

        public bool IsAvailable(AntivirusModule module)
        {
            switch (module)
            {
                case AntivirusModule.Scanner:
                case AntivirusModule.Quarantine:
                    return true;
                case AntivirusModule.RealtimeProtection:
                    // Short-circuits, so the experiment is consulted only when the license lacks
                    // the feature.
                    return _licenseFeatureProvider.HasFeature(LicenseFeature.Antimalware)
                           || IsPartOfEndpointProtectionExperiment();
                default:
                    // Any module not listed above is unavailable.
                    return false;
            }
        }

        private bool IsPartOfEndpointProtectionExperiment()
        {
            var experimentId = _activeExperiment.Id;
            var experimentGroup = _activeExperiment.Group;
            // Both values must match with case-sensitive comparison, so id "spotlightep1" with
            // group "beta" gives false.
            return ValidEndpointProtectionExperimentIds.Contains(experimentId)
                && ValidEndpointProtectionExperimentGroups.Contains(experimentGroup);
        }
    }
}
