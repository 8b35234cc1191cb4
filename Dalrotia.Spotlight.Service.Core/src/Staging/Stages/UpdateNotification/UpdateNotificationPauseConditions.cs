using Dalrotia.Spotlight.Service.Core.Staging.Stages.Shared.PauseConditions;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.UpdateNotification
{
    /// <summary>
    /// Gathers the three pause conditions for the update notification stage; once all its
    /// conditions are met, each of these is evaluated and any reason one gives makes the stage
    /// paused instead of running.
    /// </summary>
    [ExportEx(typeof(IUpdateNotificationPauseConditions))]
    internal sealed class UpdateNotificationPauseConditions : Enumerable<IPauseCondition>,
                                                              IUpdateNotificationPauseConditions
    {
        public UpdateNotificationPauseConditions(IUnknownLicensePauseCondition unknownLicensePauseCondition,
                                                 ITrialLicensePauseCondition trialLicensePauseCondition,
                                                 ICascadingIpmsDisabledPauseCondition cascadingIpmDisabled)
            :
            base(unknownLicensePauseCondition, trialLicensePauseCondition, cascadingIpmDisabled) { }
    }
}
