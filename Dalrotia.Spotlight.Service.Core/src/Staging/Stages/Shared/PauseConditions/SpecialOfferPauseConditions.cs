/*
 * Groups three pause conditions into one injectable collection by handing them to the base
 * constructor in a fixed order: trial license, unknown license, then cascading Ipms-disabled.
 */
using DryIocAttributes;
using System.ComponentModel.Composition;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Shared.PauseConditions
{
    [Export(typeof(ISpecialOfferPauseConditions))]
    internal sealed class SpecialOfferPauseConditions : Enumerable<IPauseCondition>, ISpecialOfferPauseConditions
    {
        public SpecialOfferPauseConditions(ITrialLicensePauseCondition trialLicenseCondition,
            IUnknownLicensePauseCondition unknownLicenseCondition,
            ICascadingIpmsDisabledPauseCondition cascadingIpmDisabledPauseCondition)
            : base(trialLicenseCondition, unknownLicenseCondition,
                cascadingIpmDisabledPauseCondition)
        {
        }
    }
}
