/*
 * Turns a stage's conditions and pause conditions into a State by fixed precedence: any unmet
 * condition gives inactive, then any pause reason gives paused, then an ended lifetime gives
 * completing. Otherwise the stage is running, or resumed when storage holds earlier pause reasons
 * under its name.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Functional;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages
{
    [ExportEx(typeof(IStageEvaluationStrategy))]
    internal class StageEvaluationStrategy : IStageEvaluationStrategy
    {
        private readonly IStateStorage _storage;

        public StageEvaluationStrategy(IStateStorage storage)
        {
            _storage = storage;
        }

        public State Evaluate(
            string stageName,
            IEnumerable<ICondition> conditions,
            IEnumerable<IPauseCondition> pauseConditions)
        {
            // This overload passes a lifetime that is always active, so it never yields
            // completing.
            return Evaluate(stageName, conditions, pauseConditions, ActiveLifetime.Instance);
        }

        public State Evaluate(string stageName, IEnumerable<ICondition> conditions, IEnumerable<IPauseCondition> pauseConditions,
            IStageLifetime lifetime)
        {
            // Any stops at the first unmet condition, so later conditions are not asked; an empty
            // set counts as all met.
            if (conditions.Any(c => c.IsMet() == false))
            {
                return State.GetInactive();
            }

            var pauseReasons = pauseConditions
                               .Select(c => c.Evaluate())
                               .GetItemsWithValue()
                               .ToArray();

            if (pauseReasons.Any())
            {
                return State.CreatePaused(pauseReasons);
            }

            if (lifetime.IsActive == false)
            {
                return State.GetCompleting();
            }

            return GetRunningState(stageName);
        }

        private State GetRunningState(string stageName)
        {
            // Stored pause reasons for this stage name turn the result into resumed, carrying
            // those reasons, instead of plain running.
            var pauseStates = _storage.GetPauseReasons(stageName).ToArray();

            if (pauseStates.Any() == false)
            {
                return State.GetRunning();
            }

            return State.CreateResumed(pauseStates);
        }

        private sealed class ActiveLifetime : IStageLifetime
        {
            private ActiveLifetime() { }

            public static IStageLifetime Instance { get; } = new ActiveLifetime();

            public bool IsActive => true;
        }
    }
}
