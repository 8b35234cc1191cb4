/*
 * Groups the four entry conditions of the special background-scan notification stage into one
 * sequence: install age over 30 days, a free or trial license, no paid winback flow, and the
 * stage's own lifetime check. The stage receives this object and hands it to the evaluation
 * strategy as its condition list.
 */
using Dalrotia.Spotlight.Service.Core.Staging.Stages.Shared.Conditions;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.BackgroundScanNotification
{
    [ExportEx(typeof(ISpecialBackgroundScanNotificationConditions))]
    internal sealed class SpecialBackgroundScanNotificationConditions : Enumerable<ICondition>, ISpecialBackgroundScanNotificationConditions
    {
        public SpecialBackgroundScanNotificationConditions(
            IInstalledMoreThan30DaysAgoCondition installedMoreThan30DaysAgo,
            IFreeOrTrialLicenseCondition freeOrTrialLicense, 
            IDidNotEnterPaidWinbackCondition didNotEnterPaidWinbackFlow, 
            ISpecialBackgroundScanNotificationLifetimeCondition lifetime)
            : base(installedMoreThan30DaysAgo, freeOrTrialLicense, didNotEnterPaidWinbackFlow, lifetime) { }
    }
}
