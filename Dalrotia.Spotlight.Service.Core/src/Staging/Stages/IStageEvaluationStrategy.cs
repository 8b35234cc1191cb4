/*
 * Evaluates a named stage to a State from its conditions and its pause conditions. The second
 * overload also takes an IStageLifetime.
 */
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages
{
    interface IStageEvaluationStrategy
    {
        State Evaluate(string stageName, IEnumerable<ICondition> conditions, IEnumerable<IPauseCondition> pauseConditions);

        State Evaluate(string stageName, IEnumerable<ICondition> conditions, IEnumerable<IPauseCondition> pauseConditions, IStageLifetime lifetime);
    }
}
