/*
 * Keeps a stage named "FreeSecurityWithoutAdsStage" registered as an IStage that never becomes
 * active. Evaluate always returns an inactive state, and Allows rejects every operation.
 */
using Dalrotia.Spotlight.Common.Interface.Staging;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Discounts
{
    [ExportEx(typeof(IStage))]
    internal class DeprecatedFreeSecurityWithoutAdsStage : IStage
    {
        public string Name => "FreeSecurityWithoutAdsStage";
        public State Evaluate()
        {
            return State.GetInactive();
        }

        public bool Allows(StagingOperation operation, State state)
        {
            return false;
        }
    }
}
