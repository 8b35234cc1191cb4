/*
 * Runs one named optimization scan in a separate worker process and reports what it finds.
 * StartScan marks the service busy at once, gives the run a new generation number and starts a
 * thread-pool run. That run creates the worker, parses its pipe-separated output into shared
 * counters and a progress fraction, and blocks until the worker exits or a ten-minute timeout
 * calls CancelScan. CancelScan asks the worker to stop, then frees the service and terminates the
 * worker a second later. The generation number keeps an older run's cleanup from touching a newer
 * scan.
 */
using System;
using System.Diagnostics;
using System.Threading;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Worker;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Events;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.Optimizer;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Optimizer
{
    /// <summary>
    ///		Provides functionality to scan the operating system for optimization recommendations.
    /// </summary>
    public class OptimizerScannerService : IOptimizerScannerService
    {
        private readonly Serilog.ILogger _logger = LoggerFactory.GetLogger<OptimizerScannerService>(Component.Plugin);
        /// <summary>
        /// When this elapses during a run, the run thread calls CancelScan, the same path a
        /// caller's cancel takes.
        /// </summary>
        private static readonly TimeSpan WorkerScannerTimeout = TimeSpan.FromMinutes(10);
        private readonly IWorkerProcessFactory _workerProcessFactory;
        private readonly ITaskRunner _taskRunner;
        private readonly string _scannerName;
        /// <summary>
        /// Guards _workerProcess only; the busy state lives in _busy and is not read under this
        /// lock.
        /// </summary>
        private readonly object _workerProcessLockObject = new object();
        /// <summary>
        /// Holds the running worker from its creation on the run thread until
        /// DisposeOfWorkerProcess clears it.
        /// </summary>
        private Maybe<IWorkerProcess> _workerProcess;
        /// <summary>
        /// The four counters and _progress are overwritten by each well-formed output line, read by
        /// GetStatistics and the events, and zeroed by StartScan.
        /// </summary>
        private long _scanDefaultItemsCount;
        private long _scanDefaultItemsSize;
        private long _scanAllItemsCount;
        private long _scanAllItemsSize;
        private double _progress;
        private bool _cancelled;
        /// <summary>
        /// Set synchronously by StartScan, so a second start right after the first is refused even
        /// before the worker exists. It is cleared by the current run's finally block or by the
        /// delayed cancel task.
        /// </summary>
        private bool _busy;
        /// <summary>
        /// Each StartScan increments this. When a cancel frees the service and a new scan starts,
        /// the old run thread sees a different number and leaves the new worker and busy flag
        /// alone.
        /// </summary>
        private long _scanGeneration;

        /// <summary>
        ///		Initializes a new instance of the <see cref="OptimizerScannerService"/> class.
        /// </summary>
        /// <param name="cleanerName"></param>
        /// <param name="workerProcessFactory"></param>
        /// <param name="taskRunner"></param>
        public OptimizerScannerService(CleanerName cleanerName, IWorkerProcessFactory workerProcessFactory, ITaskRunner taskRunner)
        {
            CleanerName = cleanerName;
            // The scanner name is both the first worker argument and the name used in log
            // messages.
            _scannerName = cleanerName + "Scanner";
            _workerProcessFactory = workerProcessFactory;
            _taskRunner = taskRunner;
        }
        
        /// <inheritdoc />
        public CleanerName CleanerName { get; }

        /// <summary>
        ///		Gets the relative scanner speed.
        /// </summary>
        public uint SpeedIndex => 1;

        /// <inheritdoc />
        public bool IsScanBusy => IsBusy();

        /// <inheritdoc />
        public event ScannerProgressEventHandler ProgressChanged;

        /// <inheritdoc />
        public event ScannerNewStateEventHandler NewState;

        /// <inheritdoc />
        public DefaultResponse StartScan(ScannerStartScanArgs args)
        {
            if (IsBusy())
            {
                _logger.Error("Cannot start {ScannerName}. Scan is already running.", _scannerName);
                return new DefaultResponse { Response = EResponse.Busy };
            }

            _busy = true;
            // Cancellation is reset at each start, so a new scan can be cancelled even if the
            // previous one was.
            _cancelled = false;
            // The increment is atomic, and its result is captured by the run thread below for the
            // comparison in its finally block.
            var generation = Interlocked.Increment(ref _scanGeneration);

            _scanDefaultItemsCount = 0;
            _scanDefaultItemsSize = 0;
            _scanAllItemsCount = 0;
            _scanAllItemsSize = 0;
            _progress = 0;

            _logger.Information("Starting scan for {CleanerName}", CleanerName);
            // All events of this service are raised with a null sender.
            NewState?.Invoke(null, new ScannerProgressEventArgs { Status = EResponse.Starting });

            _taskRunner.StartOnThreadPoolThread(() =>
            {
                try
                {
                    NewState?.Invoke(null, new ScannerProgressEventArgs { Status = EResponse.InProgress });

                    var workerProcess = _workerProcessFactory.Create(CreateParams(args));

                    lock (_workerProcessLockObject)
                    {
                        _workerProcess = workerProcess.AsMaybe();
                    }

                    workerProcess.OutputDataReceived += OnWorkerProcessOutputDataReceived;
                    workerProcess.Exited += OnWorkerProcessProcessExited;

                    using (var cancellationTokenSource = new CancellationTokenSource())
                    {
                        cancellationTokenSource.CancelAfter(WorkerScannerTimeout);

                        var ct = cancellationTokenSource.Token;
                        // The registration runs CancelScan when the timeout fires; the source is
                        // disposed once the worker exits, so a finished scan is never cancelled
                        // late.
                        ct.Register(() => { CancelScan(); });
                        // Blocks this thread-pool thread until the worker exits; progress and exit
                        // events arrive through the handlers subscribed above.
                        workerProcess.StartAndWaitForExit();
                    }
                }
                finally
                {
                    lock (_workerProcessLockObject)
                    {
                        // Cleared only after the worker has exited and been disposed, so a new scan cannot
                        // overlap the previous worker. A run thread of an earlier scan leaves a newer scan alone.
                        if (generation == Interlocked.Read(ref _scanGeneration))
                        {
                            DisposeOfWorkerProcess();
                            _busy = false;
                        }
                    }
                }
            });

            return new DefaultResponse { Response = EResponse.Started };
        }

        /// <inheritdoc />
        public DefaultResponse CancelScan()
        {
            // A cancel is refused when no scan is running or when a cancel has already been
            // requested.
            if (!IsBusy() || _cancelled)
            {
                _logger.Error("Cannot start {ScannerName}. Busy:{IsBusy} Cancelled:{Cancelled}", _scannerName,IsBusy(), _cancelled);
                return new DefaultResponse { Response = EResponse.Error };
            }

            _logger.Information("Canceling {CleanerName} scan.", CleanerName);
            _logger.Information("Cancel <{CleanerName}> cancelling", CleanerName);
            lock (_workerProcessLockObject)
            {
                // First asks the worker to stop by itself through its standard input.
                _workerProcess.MatchSome(proc => proc.WriteToStandardInput("cancel"));
            }

            _cancelled = true;

            // After one second, unless the run has already finished, clears _busy and then
            // terminates and disposes the worker. A new StartScan can proceed as soon as _busy is
            // false, and the generation check stops the old run thread from undoing that.
            _taskRunner.StartOnThreadPoolThread(async () =>
            {
                await _taskRunner.Delay(TimeSpan.FromSeconds(1), CancellationToken.None);

                if (!IsBusy())
                {
                    return;
                }

                _busy = false;

                lock (_workerProcessLockObject)
                {
                    _workerProcess.MatchSome(proc =>
                    {
                        proc.Terminate();

                        DisposeOfWorkerProcess();
                    });
                }
            });

            // Finished is raised right after the termination is scheduled, before the worker has
            // actually stopped.
            NewState?.Invoke(null, new ScannerProgressEventArgs { Status = EResponse.Finished });

            return new DefaultResponse { Response = EResponse.Finished };
        }

        /// <inheritdoc />
        public ScannerStatisticsResponse GetStatistics()
        {
            // A running scan with a requested cancel reports Finished, a running scan reports
            // InProgress, and an idle service reports Ok with the last counters.
            var type = IsBusy() ? (_cancelled ? EResponse.Finished : EResponse.InProgress) : EResponse.Ok;
            return new ScannerStatisticsResponse
            {
                Response = type,
                CheckedFoundItems = _scanDefaultItemsCount,
                CheckedFoundSize = _scanDefaultItemsSize,
                TotalFoundItems = _scanAllItemsCount,
                TotalFoundSize = _scanAllItemsSize,
                Progress = _progress
            };
        }

        private bool IsBusy()
        {
            return _busy;
        }

        private string CreateParams(ScannerStartScanArgs args)
        {
            // For a scanner name N, session 3 and low priority the result is NScanner 3
            // /lowPriority; priorities other than Low and High add no flag.
            var parameters = $"{_scannerName} {args.SessionId}";
            switch (args.Priority)
            {
                case ScannerStartPriority.Low:
                    parameters += " /lowPriority";
                    break;

                case ScannerStartPriority.High:
                    parameters += " /highPriority";
                    break;
            }
            return parameters;
        }

        private void OnWorkerProcessProcessExited(object sender, EventArgs e)
        {
            _logger.Verbose("{CleanerName} executable exited", CleanerName);

            // Disposing here clears _workerProcess but not _busy, so the service stays busy until
            // the run thread's finally block runs.
            DisposeOfWorkerProcess();

            NewState?.Invoke(null, new ScannerProgressEventArgs
            {
                Status = EResponse.Ok,
                SelectedCount = _scanDefaultItemsCount,
                SelectedSize = _scanDefaultItemsSize,
                TotalCount = _scanAllItemsCount,
                TotalSize = _scanAllItemsSize,
                Progress = _progress
            });
        }

        private void OnWorkerProcessOutputDataReceived(object sender, DataReceivedEventArgs dataReceivedEventArgs)
        {
            if (string.IsNullOrWhiteSpace(dataReceivedEventArgs.Data))
            {
                return;
            }

            _logger.Verbose("{CleanerName} executable progress: {Data}", CleanerName, dataReceivedEventArgs.Data);

            var fileData = dataReceivedEventArgs.Data.Split('|');

            // Only lines with exactly five fields update the values. For example,
            // 10|2048|40|8192|0.25 sets default items 10 of size 2048, all items 40 of size 8192
            // and progress 0.25. A field that fails to parse becomes 0, and the progress fraction
            // is parsed with the current culture.
            if (fileData.Length == 5)
            {
                long.TryParse(fileData[0], out _scanDefaultItemsCount);
                long.TryParse(fileData[1], out _scanDefaultItemsSize);
                long.TryParse(fileData[2], out _scanAllItemsCount);
                long.TryParse(fileData[3], out _scanAllItemsSize);
                double.TryParse(fileData[4], out _progress);
            }

            // The event is raised for every non-blank line, even when the field count differs, and
            // then repeats the last parsed values.
            ProgressChanged?.Invoke(null, new ScannerProgressEventArgs
            {
                Status = EResponse.InProgress,
                SelectedCount = _scanDefaultItemsCount,
                SelectedSize = _scanDefaultItemsSize,
                TotalCount = _scanAllItemsCount,
                TotalSize = _scanAllItemsSize,
                Progress = _progress
            });
        }

        private void DisposeOfWorkerProcess()
        {
            lock (_workerProcessLockObject)
            {
                // The exit handler, the run thread and the delayed cancel task may all call this
                // method; the first call unsubscribes, disposes and sets None, and later calls
                // find nothing to do.
                _workerProcess.MatchSome(process =>
                {
                    process.OutputDataReceived -= OnWorkerProcessOutputDataReceived;
                    process.Exited -= OnWorkerProcessProcessExited;
                    process.Dispose();
                    _workerProcess = Maybe<IWorkerProcess>.None;
                });
            }
        }
    }
}
