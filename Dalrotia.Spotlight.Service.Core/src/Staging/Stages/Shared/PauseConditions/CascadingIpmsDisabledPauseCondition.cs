/*
 * Converts the cascading IPM feature flag into an optional pause reason for the stages that
 * include this check.
 */
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.CascadingIpms;
using DryIocAttributes;
using System.ComponentModel.Composition;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Shared.PauseConditions
{
    /// <summary>
    /// Pauses a stage whenever the cascading IPM feature is switched off.
    /// </summary>
    [Export(typeof(ICascadingIpmsDisabledPauseCondition))]
    internal sealed class CascadingIpmsDisabledPauseCondition : ICascadingIpmsDisabledPauseCondition
    {
        private readonly ICascadingIpmsFeature _feature;

        public CascadingIpmsDisabledPauseCondition(ICascadingIpmsFeature feature)
        {
            _feature = feature;
        }

        /// <summary>
        /// Returning None rather than a reason is what lets a stage proceed. The flag is read again
        /// on each call.
        /// </summary>
        public Maybe<PauseReason> Evaluate()
        {
            if (!_feature.IsEnabled()) return Maybe.Some(PauseReason.CascadingIpmsDisabled);
            return Maybe.None;
        }
    }
}
