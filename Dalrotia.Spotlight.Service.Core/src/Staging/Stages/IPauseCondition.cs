/*
 * Evaluates to an optional pause reason wrapped in Maybe.
 */
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Core.Staging.Stages
{
    interface IPauseCondition
    {
        Maybe<PauseReason> Evaluate();
    }
}
