using System;
using System.Reactive.Concurrency;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Reactive
{
    /// <summary>
    /// Registers Rx's default scheduler behind the IScheduler contract so consumers can receive it
    /// by injection and tests can substitute another. A scheduler the program registered itself
    /// (the message windows register Scheduler.Default) is kept. Also the scheduler under the UI's
    /// task-pool key (Schedulers.TaskPool).
    /// </summary>
    [ExportEx(typeof(IScheduler), IfAlreadyExported.Keep)]
    [ExportEx("TaskScheduler", typeof(IScheduler))]
    internal sealed class ThreadPoolScheduler : IScheduler
    {
        private readonly IScheduler _defaultScheduler;

        public ThreadPoolScheduler()
        {
            // Captured once at construction; every call below delegates to it unchanged.
            _defaultScheduler = Scheduler.Default;
        }

        #region IScheduler facade
        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action)
        {
            return _defaultScheduler.Schedule(state, action);
        }

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            return _defaultScheduler.Schedule(state, dueTime, action);
        }

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            return _defaultScheduler.Schedule(state, dueTime, action);
        }

        public DateTimeOffset Now => _defaultScheduler.Now;
        #endregion
    }
}
