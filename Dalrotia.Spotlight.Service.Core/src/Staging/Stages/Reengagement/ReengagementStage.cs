/*
 * Defines the re-engagement stage. Evaluate passes the stage's own name, its seven conditions and
 * its three pause conditions to the shared evaluation strategy. Allows then gates operations on
 * the state that evaluation produced.
 */
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Staging;
using DryIocAttributes;
using System.ComponentModel.Composition;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages.Reengagement
{
    /// <summary>
    /// Re-engagement stage that permits only opening UI pages, and only while its evaluated state
    /// is running.
    /// </summary>
    [Export(typeof(IStage))]
    internal sealed class ReengagementStage : IStage
    {
        private readonly IStageEvaluationStrategy _evaluationStrategy;
        private readonly IEnumerable<ICondition> _conditions;
        private readonly IEnumerable<IPauseCondition> _pauseConditions;

        public ReengagementStage(IReengagementConditions conditions,
            IReengagementPauseConditions pauseConditions,
            IStageEvaluationStrategy evaluationStrategy)
        {
            _evaluationStrategy = evaluationStrategy;
            _conditions = conditions;
            _pauseConditions = pauseConditions;
        }

        /// <summary>
        /// The class name doubles as the stage identifier passed to the strategy, so renaming the
        /// class changes that identifier.
        /// </summary>
        public string Name => nameof(ReengagementStage);

        public State Evaluate()
        {
            return _evaluationStrategy.Evaluate(Name, _conditions, _pauseConditions);
        }

        public bool Allows(StagingOperation operation, State state)
        {
            // Every other operation is refused, even while running.
            return operation == StagingOperation.OpenUIPage && state.IsRunning;
        }
    }
}
