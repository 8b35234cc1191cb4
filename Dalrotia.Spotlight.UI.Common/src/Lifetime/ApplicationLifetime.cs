/*
 * Tracks how many callers are holding off application exit. A manual reset event stays reset while
 * that count is above zero and is set when it falls back to zero. PreventApplicationExit raises
 * the count and returns a handle whose disposal lowers it. CompleteBackgroundTasks raises
 * BeforeApplicationExit, then returns a task that waits for the count to reach zero.
 */
using DryIocAttributes;
using System;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Spotlight.UI.Common.Interfaces;

namespace Dalrotia.Spotlight.UI.Common.Lifetime
{
    [ExportEx(typeof(IApplicationLifetime))]
    [ExportEx(typeof(IApplicationBackground))]
    internal sealed class ApplicationLifetime : IApplicationLifetime, IApplicationBackground, IDisposable
    {
        /// <summary>
        /// It starts signaled, so waiting with no holders completes at once.
        /// </summary>
        private readonly ManualResetEventSlim _resetEvent = new ManualResetEventSlim(true);

        private volatile int _tasksCount;

        private readonly object _countLock = new object();

        public event EventHandler BeforeApplicationExit;

        public IDisposable PreventApplicationExit()
        {
            AddTask();
            // Disposable.Create runs RemoveTask only on the first Dispose, so disposing a handle
            // twice does not decrement twice.
            return Disposable.Create(RemoveTask);
        }

        public Task CompleteBackgroundTasks()
        {
            BeforeApplicationExit?.Invoke(this, System.EventArgs.Empty);
            // Handlers run before the wait starts, so any exit holds they add are also waited for.
            // The blocking Wait runs on a pool thread.
            return Task.Run(() => _resetEvent.Wait());
        }

        public void Dispose()
        {
            _resetEvent.Dispose();
        }

        private void AddTask()
        {
            // The lock keeps each count change paired with its event change, so a concurrent
            // RemoveTask cannot Set the event after this Reset based on an outdated count.
            lock (_countLock)
            {
                Interlocked.Increment(ref _tasksCount);
                _resetEvent.Reset();
            }
        }

        private void RemoveTask()
        {
            lock (_countLock)
            {
                if (Interlocked.Decrement(ref _tasksCount) == 0)
                {
                    _resetEvent.Set();
                }
            }
        }
    }
}
