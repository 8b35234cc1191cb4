/*
 * Registers a stage named OperaOfferStage that always evaluates as inactive and refuses every
 * staging operation, whatever state is passed in.
 */
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages
{
    [ExportEx(typeof(IStage))]
    internal class DeprecatedOperaOfferStage : IStage
    {
        public string Name => "OperaOfferStage";

        public State Evaluate()
        {
            return State.GetInactive();
        }

        public bool Allows(Common.Interface.Staging.StagingOperation operation, State state)
        {
            return false;
        }
    }
}
