/*
 * Declares read-only access to trigger evaluation entries: the last one, if any, and all of them
 * as a list.
 */
using System.Collections.Generic;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Expiration
{
    public interface IReadonlyTriggerEvaluationStorage
    {
        Maybe<TriggerEvaluationEntry> GetLast();

        List<TriggerEvaluationEntry> GetAll();
    }
}
