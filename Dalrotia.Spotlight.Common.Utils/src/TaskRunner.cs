/*
 * Runs work on the thread pool through Task.Run and exposes Task.Delay and a throttling factory
 * behind ITaskRunner and IDelay, so callers can be tested with substitutes. The Run overloads
 * return the task and leave completion and exceptions to the caller. The Start overloads discard
 * the task and wrap the work in SafeRun, which logs any exception through the injected logger
 * instead of leaving it unobserved.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Common.Utils
{
    /// <summary>
    /// Wrapper for the task infrastructure to facilitate unit testing.
    /// </summary>
    [ExportEx(typeof(ITaskRunner))]
    [ExportEx(typeof(IDelay))]
    public class TaskRunner : ITaskRunner, IDelay
    {
        private readonly ILogger _logger;

        /// <summary>
        /// Falls back to a logger from LoggerFactory for the Default component.
        /// </summary>
        public TaskRunner()
            : this(Logging.LoggerFactory.GetLogger<TaskRunner>(Logging.Component.Default))
        {
        }

        public TaskRunner(ILogger logger)
        {
            _logger = logger;
        }

        public void StartOnThreadPoolThread(Action action)
        {
            RunOnThreadPoolThread(
                () =>
                {
                    SafeRun(action);
                });
        }

        /// <summary>
        /// The token goes to Task.Run, so cancellation only prevents the work if it is signalled
        /// before the work starts; the running action does not observe it.
        /// </summary>
        public void StartOnThreadPoolThread(Action action, CancellationToken cancellationToken)
        {
            RunOnThreadPoolThread(() => { SafeRun(action); }, cancellationToken);
        }

        public void StartOnThreadPoolThread(Func<Task> func)
        {
            RunOnThreadPoolThread(
                () =>
                {
                    // SafeRun awaits the returned task, so an exception thrown synchronously by
                    // func and a later faulted task are both logged.
                    return SafeRun(func);
                });
        }

        public void StartOnThreadPoolThread(Func<Task> func, CancellationToken cancellationToken)
        {
            RunOnThreadPoolThread(() => { return SafeRun(func); }, cancellationToken);
        }

        public Task RunOnThreadPoolThread(Action action)
        {
            return Task.Run(action);
        }

        public Task RunOnThreadPoolThread(Action action, CancellationToken cancellationToken)
        {
            return Task.Run(action, cancellationToken);
        }

        public Task RunOnThreadPoolThread(Func<Task> func)
        {
            return Task.Run(func);
        }

        public Task RunOnThreadPoolThread(Func<Task> func, CancellationToken cancellationToken)
        {
            return Task.Run(func, cancellationToken);
        }

        public Task<T> RunOnThreadPoolThread<T>(Func<Task<T>> func)
        {
            return Task.Run(func);
        }

        public Task<T> RunOnThreadPoolThread<T>(Func<Task<T>> func, CancellationToken cancellationToken)
        {
            return Task.Run(func, cancellationToken);
        }

        public Task<T> RunOnThreadPoolThread<T>(Func<T> func)
        {
            return Task.Run(func);
        }

        public Task<T> RunOnThreadPoolThread<T>(Func<T> func, CancellationToken cancellationToken)
        {
            return Task.Run(func, cancellationToken);
        }

        /// <summary>
        /// Each call builds a new ThrottledExecutor with its own timer, so callers must keep and
        /// reuse the returned delegate for throttling to apply across calls.
        /// </summary>
        public Action<TimeSpan> ThrottledExecute(Action action)
        {
            return ThrottledExecutor.Throttle(action);
        }

        public Task Delay(TimeSpan delay, CancellationToken cancellationToken)
        {
            return Task.Delay(delay, cancellationToken);
        }

        private void SafeRun(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error while running thread pool task");
            }
        }

        private async Task SafeRun(Func<Task> func)
        {
            try
            {
                await func();
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error while running thread pool task");
            }
        }
    }
}
