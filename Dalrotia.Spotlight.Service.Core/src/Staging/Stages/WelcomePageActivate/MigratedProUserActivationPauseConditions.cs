/*
 * Gathers the three pause conditions for the migrated pro user activation stage: no active Windows
 * user, unknown license and cascading IPMs disabled; each is evaluated, and any reason given makes
 * the stage paused once its conditions are met.
 */
using Dalrotia.Spotlight.Service.Core.Staging.Stages.Shared.PauseConditions;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.WelcomePageActivate
{
    [ExportEx(typeof(IMigratedProUserActivationPauseConditions))]
    internal sealed class MigratedProUserActivationPauseConditions : Enumerable<IPauseCondition>,
                                                                     IMigratedProUserActivationPauseConditions
    {
        public MigratedProUserActivationPauseConditions(
            INoActiveWindowsUserPauseCondition noActiveWindowsUser,
            IUnknownLicensePauseCondition unknownLicense,
            ICascadingIpmsDisabledPauseCondition cascadingIpmDisabled)
            :
            base(noActiveWindowsUser, unknownLicense, cascadingIpmDisabled)
        {
        }
    }
}
