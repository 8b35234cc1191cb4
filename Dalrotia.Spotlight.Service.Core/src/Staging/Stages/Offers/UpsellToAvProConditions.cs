/*
 * Bundles the entry conditions for the upsell-to-AvPro stage: install age over 30 days, a free or
 * trial license, no paid winback flow, and the upsell lifetime check. The conditions are passed in
 * that order to the Enumerable<ICondition> base.
 */
using Dalrotia.Spotlight.Service.Core.Staging.Stages.Shared.Conditions;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Offers
{
    [ExportEx(typeof(IUpsellToAvProConditions))]
    internal sealed class UpsellToAvProConditions : Enumerable<ICondition>, IUpsellToAvProConditions
    {
        public UpsellToAvProConditions(
            IInstalledMoreThan30DaysAgoCondition installedMoreThan30DaysAgo,
            IFreeOrTrialLicenseCondition freeOrTrialLicense,
            IDidNotEnterPaidWinbackCondition didNotEnterPaidWinbackFlow,
            IUpsellToAvProLifetimeCondition lifetime
        ) : base(installedMoreThan30DaysAgo, freeOrTrialLicense, didNotEnterPaidWinbackFlow, lifetime)
        {
        }
    }
}
