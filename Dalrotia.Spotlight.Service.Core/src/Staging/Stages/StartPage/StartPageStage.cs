/*
 * Defines the start page stage: the shared evaluation strategy decides its state from the start
 * page conditions plus two pause conditions, no active Windows user and pending reboot, and the
 * stage allows only the idle operation while running.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Staging;
using Dalrotia.Spotlight.Service.Core.Staging.Stages.Shared.PauseConditions;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.StartPage
{
    [ExportEx(typeof(IStage))]
    internal class StartPageStage : IStage
    {
        private readonly IStageEvaluationStrategy _evaluationStrategy;
        private readonly IEnumerable<ICondition> _conditions;
        private readonly IEnumerable<IPauseCondition> _pauseConditions;

        public StartPageStage(IStageEvaluationStrategy evaluationStrategy, IStartPageConditions conditions,
                              INoActiveWindowsUserPauseCondition noActiveWindowsUserPauseCondition,
                              IPendingRebootPauseCondition pendingRebootPauseCondition)
        {
            _evaluationStrategy = evaluationStrategy;
            _conditions = conditions;

            // The pause conditions are fixed here rather than injected as a set, and are evaluated
            // in this order.
            _pauseConditions = new IPauseCondition[] { noActiveWindowsUserPauseCondition, pendingRebootPauseCondition };
        }

        public string Name => "StartPageStage";

        public State Evaluate()
        {
            // Name also serves as the key under which storage holds earlier pause reasons for this
            // stage.
            return _evaluationStrategy.Evaluate(Name, _conditions, _pauseConditions);
        }

        public bool Allows(StagingOperation operation, State state)
        {
            return state.IsRunning && operation == StagingOperation.Idle;
        }
    }
}
