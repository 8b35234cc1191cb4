using System;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.Common.Utils
{
    public static class TaskExtensions
    {
        /// <summary>
        /// Waits for the specified task to be completed with a timeout.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="timeout">The timeout.</param>
        /// <returns>
        /// 	<c>true</c> if task succeeded before the timeout, otherwise <c>false</c>.
        /// </returns>
        public static async Task<bool> OrTimeout(this Task task, TimeSpan timeout)
        {
            Task completedTask = await Task.WhenAny(task, Task.Delay(timeout));
            // On timeout the task keeps running and any exception it later throws is not observed
            // here.
            if (completedTask != task)
            {
                return false;                
            }
            
            // Awaiting the completed task rethrows its exception, so a faulted or cancelled task
            // throws rather than returning true.
            await completedTask;
            return true;
        }

        /// <summary>
        /// Waits for the task to finish or for a specified timeout.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="timeout">The timeout.</param>
        /// <returns>
        /// The result if the task finished within the specified time, or None otherwise.
        /// In other words the Maybe monad will wrap a Some(T) in the first scenario,
        /// and None otherwise.
        /// </returns>
        public static async Task<Maybe<T>> OrTimeout<T>(this Task<T> task, TimeSpan timeout)
        {
            return await OrTimeout(task, TaskDelayWrapper.Instance, timeout);
        }

        /// <summary>
        /// Waits for task to finish or for a specified timeout.
        /// </summary>
        /// <param name="task">The task.</param>
        /// <param name="timeout">The timeout</param>
        /// <param name="defaultResult">The result to be returned in case the operation times out.</param>
        /// <returns>The result of the task if it finished in time</returns>
        public static async Task<T> OrTimeout<T>(this Task<T> task, TimeSpan timeout, T defaultResult)
        {
            Maybe<T> result = await task.OrTimeout(timeout);
            return result.ValueOr(defaultResult);
        }

        /// <summary>
        /// The delay is taken as a parameter so tests can control when the timeout fires. The delay
        /// is started with CancellationToken.None, so it is not stopped when the task wins.
        /// </summary>
        public static async Task<Maybe<T>> OrTimeout<T>(this Task<T> task, IDelay delay, TimeSpan timeout)
        {
            var delayTask = delay.Delay(timeout, CancellationToken.None);

            Task completedTask = await Task.WhenAny(task, delayTask);
            if (completedTask == task)
            {
                var taskResult = await task;
                return Maybe.Some(taskResult);
            }

            return Maybe.None;
        }


        /// <summary>
        /// Creates a task which is cancellable by the specified means.
        /// Does not (and cannot) cancel the underlying operation.
        /// </summary>
        /// <typeparam name="T">The task parameter.</typeparam>
        /// <param name="task">The task.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The underlying task if it finished before cancellation, or a task which can be cancelled otherwise.</returns>
        public static async Task<T> WithCancellation<T>(this Task<T> task, CancellationToken cancellationToken)
        {
            var cancelledTask = new TaskCompletionSource<T>();
            // The registration is never disposed, so it lives as long as the token.
            cancellationToken.Register(() => cancelledTask.TrySetCanceled());

            if (await Task.WhenAny(task, cancelledTask.Task) == task)
            {
                // When the task wins, its result (or its exception, via await) is passed through
                // the same completion source; if cancellation already set it, TrySetResult has no
                // effect.
                cancelledTask.TrySetResult(await task);
            }

            return await cancelledTask.Task;
        }

        private sealed class TaskDelayWrapper : IDelay
        {
            private TaskDelayWrapper()
            {
            }

            public static TaskDelayWrapper Instance { get; } = new TaskDelayWrapper();

            public Task Delay(TimeSpan delay, CancellationToken cancellationToken)
            {
                return Task.Delay(delay, cancellationToken);
            }
        }
    }
}
