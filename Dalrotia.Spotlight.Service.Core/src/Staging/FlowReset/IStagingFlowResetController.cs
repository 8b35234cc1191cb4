/*
 * Decides from a stage and an optional timestamp whether a reset is required, and resets the
 * staging flow.
 */
using System;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Core.Staging.FlowReset
{
    interface IStagingFlowResetController
    {
        bool IsResetRequired(IStage stage, Maybe<DateTime> timestamp);
        void ResetStagingFlow();
    }
}
