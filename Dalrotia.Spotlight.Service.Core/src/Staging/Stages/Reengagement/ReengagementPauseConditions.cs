/*
 * Groups the three pause checks for re-engagement into one injectable sequence that
 * ReengagementStage hands to the evaluation strategy.
 */
using Dalrotia.Spotlight.Service.Core.Staging.Stages.Shared.PauseConditions;
using DryIocAttributes;
using System.ComponentModel.Composition;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Reengagement
{
    /// <summary>
    /// Exported under its own interface, so the stage receives this exact set rather than the
    /// special-offer pause set, which shares the two license checks.
    /// </summary>
    [Export(typeof(IReengagementPauseConditions))]
    internal sealed class ReengagementPauseConditions : Enumerable<IPauseCondition>, IReengagementPauseConditions
    {
        /// <summary>
        /// Re-engagement pauses with no logged-on user or with a trial or fallback-free license.
        /// </summary>
        public ReengagementPauseConditions(INoActiveWindowsUserPauseCondition noActiveUserCondition,
            ITrialLicensePauseCondition trialLicenseCondition,
            IUnknownLicensePauseCondition unknownLicenseCondition)
            : base(noActiveUserCondition, trialLicenseCondition, unknownLicenseCondition)
        {
        }
    }
}
