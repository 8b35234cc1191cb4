using System;

namespace Dalrotia.Spotlight.Common.Utils.Threading
{
    // Simple event-loop implementation used for queuing actions to be executed on a thread
    public interface IEventLoop : IDisposable
    {
        /// <summary>
        /// Returns void, so the caller gets no completion signal and no exception from the queued
        /// action.
        /// </summary>
        void ExecuteAsync(Action action);
    }
}
