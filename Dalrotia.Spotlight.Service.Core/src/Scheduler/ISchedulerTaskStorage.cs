/*
 * Declares an enumerable task store keyed by Guid. The indexer returns a Maybe, so a missing ID
 * gives none rather than throwing. TryAdd and TryUpdate return nothing, Remove reports a bool, and
 * Save is a separate call.
 */
using System;
using System.Collections.Generic;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Service.Core.Scheduler
{
    public interface ISchedulerTaskStorage : IEnumerable<SchedulerTask>
    {
        Maybe<SchedulerTask> this[Guid taskId] { get; }

        bool Contains(Guid taskId);

        void TryAdd(SchedulerTask task);

        void TryUpdate(SchedulerTask task);

        bool Remove(Guid taskId);

        void Save();
    }
}
