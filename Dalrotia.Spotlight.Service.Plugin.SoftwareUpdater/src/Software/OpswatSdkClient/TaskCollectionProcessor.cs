/*
 * Drains a blocking queue of already-started tasks in batches and gathers their results until the
 * producer marks adding complete and the queue is empty, or cancellation is requested. The outer
 * loop polls every 100 ms while the queue is empty. Otherwise it takes every task present into one
 * chunk and awaits the whole chunk before looking again. The nested TaskProcessor keeps the
 * results and running totals across chunks, and reads the live queue count so progress percentages
 * include tasks not yet dequeued.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient
{
    [ExportEx(typeof(ITaskCollectionProcessor<>))]
    internal class TaskCollectionProcessor<T> : ITaskCollectionProcessor<T>
    {
        private readonly IDelay _delay;
        private readonly ILogger _logger = LoggerFactory.GetLogger<TaskCollectionProcessor<T>>();

        public TaskCollectionProcessor(IDelay delay)
        {
            _delay = delay;
        }

        public async Task<IEnumerable<T>> ProcessAsync(
            BlockingCollection<Task<T>> tasks,
            Action<int> progressReporter,
            CancellationToken cancellationToken)
        {
            Guard.NotNull(tasks, nameof(tasks));

            var resultsContainer =
                new TaskProcessor(() => tasks.Count, progressReporter);

            // Cancellation ends the loop and returns whatever results have been gathered so far,
            // while a queue that is still open but empty keeps the loop polling.
            while (!cancellationToken.IsCancellationRequested
                && (!tasks.IsAddingCompleted || tasks.Count != 0))
            {
                if (tasks.Count == 0)
                {
                    await _delay.Delay(TimeSpan.FromMilliseconds(100), cancellationToken);
                    continue;
                }

                _logger.Debug("Dequeuing tasks. Currently in the queue: {Count}", tasks.Count);

                var tasksChunk = new List<Task<T>>();
                // Takes every task present, including ones added while draining. Tasks added after
                // this point wait for the next pass, since the chunk is awaited in full first.
                while (tasks.TryTake(out var task))
                {
                    tasksChunk.Add(task);
                }

                _logger.Debug("Starting processing {Count} tasks.", tasksChunk.Count);

                await resultsContainer.ProcessAsync(tasksChunk);

                _logger.Debug("Done processing {Count} tasks.", tasksChunk.Count);
            }

            return resultsContainer.Results;
        }

        private class TaskProcessor
        {
            private readonly Action<int> _progressReporter;
            private readonly List<T> _completed = new();
            private readonly Func<int> _remainingCountProvider;
            private int _totalCount;
            private int _currentProgress;

            private readonly object _locker = new();

            public TaskProcessor(Func<int> remainingCountProvider, Action<int> progressReporter)
            {
                _remainingCountProvider = remainingCountProvider;
                _progressReporter = progressReporter;
            }

            public IEnumerable<T> Results
            {
                get
                {
                    lock (_locker)
                    {
                        // Returns a copy taken under the lock, in the order the individual awaits
                        // finished rather than queue order.
                        return _completed.ToArray();
                    }
                }
            }

            public async Task ProcessAsync(IEnumerable<Task<T>> tasks)
            {
                var tasksArray = tasks.ToArray();

                if (!tasksArray.Any())
                {
                    return;
                }

                // The total grows with each chunk, so the progress denominator is the number of
                // tasks dequeued so far plus those still queued.
                _totalCount += tasksArray.Length;

                await Task.WhenAll(tasksArray.Select(ProcessAsync));
            }

            private async Task ProcessAsync(Task<T> task)
            {
                var result = await task;

                var reportProgress = false;

                var remainingCount = _remainingCountProvider.Invoke();

                lock (_locker)
                {
                    _completed.Add(result);

                    if (_progressReporter == null)
                    {
                        return; // No need to track progress changes any more.
                    }

                    // Example: 3 finished, 4 dequeued in total and 6 still queued gives 3 / (4 +
                    // 6) * 100 = 30. The value is truncated and is only reported when it exceeds
                    // the last stored progress.
                    var newProgress =
                        (int)((double)_completed.Count / (_totalCount + remainingCount) * 100);

                    if (newProgress > _currentProgress)
                    {
                        reportProgress = true;
                        _currentProgress = newProgress;
                    }
                }

                // The callback runs after the lock is released, so a slow reporter does not hold
                // up other completions from recording their results.
                if (reportProgress)
                {
                    _progressReporter.Invoke(_currentProgress);
                }
            }
        }
    }
}
