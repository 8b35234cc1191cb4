/*
 * Defines the update notification stage, whose state comes from the shared evaluation strategy fed
 * with its injected condition and pause condition sets, and which allows only the notify operation
 * while running.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Staging;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.UpdateNotification
{
    [ExportEx(typeof(IStage))]
    internal class UpdateNotificationStage : IStage
    {
        private readonly IStageEvaluationStrategy _stageEvaluationStrategy;
        private readonly IEnumerable<ICondition> _conditions;
        private readonly IEnumerable<IPauseCondition> _pauseConditions;

        public UpdateNotificationStage(IUpdateNotificationConditions conditions, IUpdateNotificationPauseConditions pauseConditions,
                                       IStageEvaluationStrategy stageEvaluationStrategy)
        {
            _stageEvaluationStrategy = stageEvaluationStrategy;
            _conditions = conditions;
            _pauseConditions = pauseConditions;
        }

        public string Name => "UpdateNotificationStage";

        public State Evaluate()
        {
            // The stage's name is passed so that stored pause reasons can be looked up for the
            // resumed case.
            return _stageEvaluationStrategy.Evaluate(Name, _conditions, _pauseConditions);
        }

        public bool Allows(StagingOperation operation, State state)
        {
            // Any operation other than Notify is refused, whatever the state.
            return operation == StagingOperation.Notify && state.IsRunning;
        }
    }
}
