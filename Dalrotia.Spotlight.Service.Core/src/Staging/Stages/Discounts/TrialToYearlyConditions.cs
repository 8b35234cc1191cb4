/*
 * Bundles the entry conditions for the trial-to-yearly stage: install age over 30 days, a free or
 * trial license, no paid winback flow, and the trial-to-yearly lifetime check. The conditions are
 * passed in that order to the Enumerable<ICondition> base.
 */
using Dalrotia.Spotlight.Service.Core.Staging.Stages.Discounts.Lifetime;
using Dalrotia.Spotlight.Service.Core.Staging.Stages.Shared.Conditions;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Discounts
{
    [ExportEx(typeof(ITrialToYearlyConditions))]
    internal sealed class TrialToYearlyConditions : Enumerable<ICondition>, ITrialToYearlyConditions
    {
        public TrialToYearlyConditions(
            IInstalledMoreThan30DaysAgoCondition installedMoreThan30DaysAgoCondition,
            IFreeOrTrialLicenseCondition freeOrTrialLicenseCondition,
            IDidNotEnterPaidWinbackCondition didNotEnterPaidWinbackCondition,
            ITrialToYearlyLifetimeCondition lifetime
        ) : base(installedMoreThan30DaysAgoCondition, freeOrTrialLicenseCondition, didNotEnterPaidWinbackCondition, lifetime) { }
    }
}
