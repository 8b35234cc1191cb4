/*
 * Gathers the three conditions that must all be met, checked in the order listed, before the
 * update notification stage can be anything but inactive; the container supplies each one and the
 * evaluation strategy stops at the first unmet one.
 */
using Dalrotia.Spotlight.Service.Core.Staging.Stages.Shared.Conditions;
using Dalrotia.Spotlight.Service.Core.Staging.Stages.UpdateNotification.Conditions;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.UpdateNotification
{
    [ExportEx(typeof(IUpdateNotificationConditions))]
    internal sealed class UpdateNotificationConditions : Enumerable<ICondition>, IUpdateNotificationConditions
    {
        public UpdateNotificationConditions(IFreeOrTrialLicenseCondition freeOrTrialLicense,
                                            IUpdateNotificationWasNeverShownCondition updateNotificationWasNeverShownCondition,
                                            ISmartScanNotRunDuringPast14DaysCondition smartScanNotRunDuringPast14Days)
            :
            base(freeOrTrialLicense, updateNotificationWasNeverShownCondition, smartScanNotRunDuringPast14Days) { }
    }
}
