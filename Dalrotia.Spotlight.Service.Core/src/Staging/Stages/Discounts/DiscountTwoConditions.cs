/*
 * Bundles the entry conditions for the discount-two stage: install age over 30 days, a free or
 * trial license, no paid winback flow, and the discount-two lifetime check. The conditions are
 * passed in that order to the Enumerable<ICondition> base.
 */
using Dalrotia.Spotlight.Service.Core.Staging.Stages.Discounts.Lifetime;
using Dalrotia.Spotlight.Service.Core.Staging.Stages.Shared.Conditions;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Discounts
{
    [ExportEx(typeof(IDiscountTwoConditions))]
    internal sealed class DiscountTwoConditions : Enumerable<ICondition>, IDiscountTwoConditions
    {
        public DiscountTwoConditions(
            IInstalledMoreThan30DaysAgoCondition installedMoreThan30DaysAgo,
            IFreeOrTrialLicenseCondition freeOrTrialLicense,
            IDidNotEnterPaidWinbackCondition didNotEnterPaidWinbackFlow,
            IDiscountTwoLifetimeCondition lifetime
        ) : base(installedMoreThan30DaysAgo, freeOrTrialLicense, didNotEnterPaidWinbackFlow, lifetime) { }
    }
}
