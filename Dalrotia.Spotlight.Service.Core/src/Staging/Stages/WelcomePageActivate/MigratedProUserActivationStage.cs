/*
 * Defines the migrated pro user activation stage: the shared evaluation strategy derives its state
 * from the injected condition and pause condition sets under the stage's name, and the stage
 * allows only the activate operation while running.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Staging;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.WelcomePageActivate
{
    [ExportEx(typeof(IStage))]
    internal class MigratedProUserActivationStage : IStage
    {
        private readonly IStageEvaluationStrategy _evaluationStrategy;
        private readonly IEnumerable<ICondition> _conditions;
        private readonly IEnumerable<IPauseCondition> _pauseConditions;

        public MigratedProUserActivationStage(IMigratedProUserActivationConditions conditions,
                                              IMigratedProUserActivationPauseConditions pauseConditions,
                                              IStageEvaluationStrategy evaluationStrategy)
        {
            _evaluationStrategy = evaluationStrategy;
            _conditions = conditions;
            _pauseConditions = pauseConditions;
        }

        public string Name => "MigratedProUserActivationStage";

        public State Evaluate()
        {
            // The three-argument overload uses an always-active lifetime, so this stage never
            // reports completing.
            return _evaluationStrategy.Evaluate(Name, _conditions, _pauseConditions);
        }

        public bool Allows(StagingOperation operation, State state)
        {
            // A running state with any other operation, such as notify or idle, is refused.
            return state.IsRunning && operation == StagingOperation.Activate;
        }
    }
}
