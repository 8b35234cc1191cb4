/*
 * Runs queued asynchronous work items one after another on a thread-pool loop, in first-in
 * first-out order. Enqueue adds an item and releases the semaphore once, so the semaphore count
 * tracks the number of queued items. The loop started by StartProcessing waits on the semaphore,
 * dequeues one item and awaits it before taking the next. The loop stops on cancellation or once
 * the semaphore has been disposed, and any items still queued then are not run.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Common.Utils.Threading
{
    [ExportEx(typeof(IAsyncEventLoop))]
    [TransientReuse]
    [TrackDisposableTransient]
    public sealed class AsyncEventLoop : IAsyncEventLoop, IDisposable
    {
        /// <summary>
        /// The count starts at zero, so the loop blocks until the first Enqueue.
        /// </summary>
        private readonly SemaphoreSlim _semaphoreSlim = new SemaphoreSlim(0);
        private readonly ConcurrentQueue<Func<Task>> _eventsQueue = new ConcurrentQueue<Func<Task>>();
        private readonly ITaskRunner _taskRunner;

        private readonly ILogger _logger = LoggerFactory.GetLogger<AsyncEventLoop>();

        public AsyncEventLoop(ITaskRunner taskRunner)
        {
            _taskRunner = taskRunner;
        }

        public void StartProcessing(CancellationToken cancellationToken)
        {
            try
            {
                // The handler covers an OperationCanceledException thrown by this runner call
                // itself; cancellation inside the running loop is handled by TryWaitForSemaphore.
                _taskRunner.StartOnThreadPoolThread(() => StartProcessingAsync(cancellationToken), cancellationToken);
            }
            catch (OperationCanceledException)
            {
                _logger.Warning("{V} was cancelled", nameof(StartProcessing));
            }
        }

        public void Enqueue(Action action)
        {
            Enqueue(() =>
            {
                action.Invoke();
                return Task.CompletedTask;
            });
        }

        public void Enqueue(Func<Task> action)
        {
            // The item is queued before the release, so a loop woken by that release finds an item
            // to dequeue.
            _eventsQueue.Enqueue(Guard.NotNull(action, nameof(action)));
            _semaphoreSlim.Release();
        }

        public void Dispose()
        {
            _semaphoreSlim?.Dispose();
        }

        private async Task StartProcessingAsync(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested && await TryWaitForSemaphore(cancellationToken))
            {
                if (_eventsQueue.TryDequeue(out var action))
                {
                    await SafeInvokeAction(action);
                }
            }
        }

        private async Task SafeInvokeAction(Func<Task> action)
        {
            try
            {
                // Awaiting here keeps items strictly sequential; a thrown exception is logged and
                // the loop moves on to the next item.
                await action.Invoke();
            }
            catch (Exception e)
            {
                _logger.Error(e, "Error while processing action");
            }
        }

        /// <summary>
        /// This returns false instead of throwing, so disposal or cancellation ends the while loop
        /// in StartProcessingAsync quietly.
        /// </summary>
        private async Task<bool> TryWaitForSemaphore(CancellationToken cancellationToken)
        {
            try
            {
                await _semaphoreSlim.WaitAsync(cancellationToken);
                return true;
            }
            catch (ObjectDisposedException)
            {
                _logger.Information("Event loop disposed");
            }
            catch (OperationCanceledException)
            {
                _logger.Information("Event loop processing cancelled");
            }

            return false;
        }
    }
}
