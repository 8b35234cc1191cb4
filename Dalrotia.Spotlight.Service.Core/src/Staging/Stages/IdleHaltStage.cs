/*
 * Registers a stage named IdleHaltStage that always reports running, yet allows no staging
 * operation, so it never permits any action.
 */
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages
{
    [ExportEx(typeof(IStage))]
    internal class IdleHaltStage : IStage
    {
        public string Name => "IdleHaltStage";

        public State Evaluate()
        {
            return State.GetRunning();
        }

        public bool Allows(Common.Interface.Staging.StagingOperation operation, State state)
        {
            return false;
        }
    }
}
