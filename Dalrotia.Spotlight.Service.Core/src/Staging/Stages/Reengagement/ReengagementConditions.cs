/*
 * Bundles the seven conditions the re-engagement stage evaluates into one injectable sequence,
 * handed to the Enumerable base in a fixed order.
 */
using Dalrotia.Spotlight.Service.Core.Staging.Stages.Reengagement.Conditions;
using Dalrotia.Spotlight.Service.Core.Staging.Stages.Shared.Conditions;
using DryIocAttributes;
using System.ComponentModel.Composition;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Reengagement
{
    /// <summary>
    /// All seven conditions must hold for re-engagement; the engagement experiment and
    /// recent-activity checks sit beside the license and install-age rules.
    /// </summary>
    [Export(typeof(IReengagementConditions))]
    internal sealed class ReengagementConditions : Enumerable<ICondition>, IReengagementConditions
    {
        /// <summary>
        /// The order of the base arguments sets the enumeration order. A new condition must be
        /// added both as a constructor parameter and in the base call. A parameter left out of the
        /// base call would still be resolved but never checked.
        /// </summary>
        public ReengagementConditions(IInstalledMoreThan30DaysAgoCondition installedMoreThan30DaysAgoCondition,
            IFreeOrTrialLicenseCondition freeOrTrialLicenseCondition,
            ISpotlightEngagementExperimentCondition engagementExperimentCondition,
            IWelcomePageReminderShownCondition welcomePageCondition,
            ISmartScanNotRunDuringPast30DaysCondition smartScanCondition,
            IResolveNotPerformedDuringPast30DaysCondition resolveCondition,
            INoVpnExperimentCondition noVpnExperimentCondition)
            : base(installedMoreThan30DaysAgoCondition, freeOrTrialLicenseCondition, engagementExperimentCondition,
                welcomePageCondition,
                smartScanCondition, resolveCondition, noVpnExperimentCondition)
        {
        }
    }
}
