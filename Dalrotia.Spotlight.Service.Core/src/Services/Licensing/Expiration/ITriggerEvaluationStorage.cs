/*
 * Extends the read-only trigger evaluation storage with adding one entry.
 */
using Dalrotia.Spotlight.Common.Interface.Notifications;

namespace Dalrotia.Spotlight.Service.Core.Services.Licensing.Expiration
{
    public interface ITriggerEvaluationStorage : IReadonlyTriggerEvaluationStorage
    {
        void Add(TriggerEvaluationEntry entry);
    }
}
