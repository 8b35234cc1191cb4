/*
 * Runs one operating-system cleaning pass in a separate worker process and reports its progress to
 * callers. StartRepair resets the counters and starts a thread-pool run. That run creates the
 * worker, parses its pipe-separated output lines into shared counters, and blocks until the worker
 * exits or a ten-minute timeout calls CancelRepair. CancelRepair first asks the worker to stop
 * through standard input and terminates it a second later. GetStatus reads the counters together
 * with the busy and cancelled flags, and busy means only that a worker object is held. That worker
 * object is guarded by one lock and released by DisposeOfWorkerProcess.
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
using Dalrotia.Spotlight.Service.Plugin.Interface.Worker;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Optimizer
{
    /// <summary>
    ///		Provides functionality to clean the operating system by using an asynchronous operation.
    /// </summary>
    [DryIocAttributes.ExportEx(typeof(IOptimizerCleanerService), DryIocAttributes.IfAlreadyExported.AppendNotKeyed)]
    public class OptimizerCleanerService : IOptimizerCleanerService
    {
        private readonly Serilog.ILogger _logger = LoggerFactory.GetLogger<OptimizerCleanerService>(Component.Plugin);
        /// <summary>
        /// Limit on how long one cleaning run may wait for its worker; when it elapses the run
        /// thread calls CancelRepair, the same path a user cancel takes.
        /// </summary>
        private static readonly TimeSpan WorkerCleanerTimeout = TimeSpan.FromMinutes(10);
        private readonly IWorkerProcessFactory _workerProcessFactory;
        private readonly Common.Interface.Licensing.ILicenseFeatureProvider _licenseFeatureProvider;
        private readonly ITaskRunner _taskRunner;
        /// <summary>
        /// Guards every read and write of _workerProcess, which the request thread, the run thread
        /// and the delayed cancel task all touch.
        /// </summary>
        private readonly object _workerProcessLockObject = new object();
        /// <summary>
        /// Having a value here is exactly what IsBusy reports; it is set once the run thread has
        /// created the worker and cleared only by DisposeOfWorkerProcess.
        /// </summary>
        private Maybe<IWorkerProcess> _workerProcess;
        /// <summary>
        /// The four counters are overwritten by each progress line from the worker and read by
        /// GetStatus and the exit notification; StartRepair zeroes them so a new run does not
        /// report the previous totals.
        /// </summary>
        private long _repairedSize;
        private long _repairedFiles;
        /// <summary>
        /// Set by CancelRepair and cleared only by GetStatus on an idle service, so until such a
        /// GetStatus call any further cancel request is rejected.
        /// </summary>
        private bool _cancelled;
        private long _checkedFiles;
        private long _checkedSize;

        public OptimizerCleanerService(IWorkerProcessFactory workerProcessFactory, Common.Interface.Licensing.ILicenseFeatureProvider licenseFeatureProvider, ITaskRunner taskRunner)
        {
            _workerProcessFactory = workerProcessFactory;
            _licenseFeatureProvider = licenseFeatureProvider;
            _taskRunner = taskRunner;
        }

        /// <inheritdoc />
        public event CleanerProgressEventHandler ProgressChanged;

        /// <inheritdoc />
        public event CleanerNewStateEventHandler NewState;

        /// <inheritdoc />
        public DefaultResponse StartRepair(RepairStartRepairArgs args)
        {
            _logger.Information("Got start clean command");

            // Returns Busy without touching the counters or raising any event while a worker is
            // held.
            if (IsBusy())
            {
                _logger.Information("StartRepair -> Busy");
                return new DefaultResponse { Response = EResponse.Busy };
            }

            NewState?.Invoke(this, new CleanerStatusEventArgs { Status = EResponse.Starting });

            _repairedSize = 0;
            _repairedFiles = 0;
            _checkedFiles = 0;
            _checkedSize = 0;

            _logger.Information("StartRepair -> Start");
            _taskRunner.StartOnThreadPoolThread(() =>
            {
                NewState?.Invoke(this, new CleanerStatusEventArgs { Status = EResponse.InProgress });

                // The license is checked on the run thread for each run, and the result becomes
                // the last worker argument.
                var paid = _licenseFeatureProvider.HasFeature(Common.Interface.Licensing.LicenseFeature.PremiumBasket);
                var workerProcess = _workerProcessFactory.Create(CreateParams(args.SnapshotId, args.SessionId, paid));

                lock (_workerProcessLockObject)
                {
                    _workerProcess = workerProcess.AsMaybe();
                }

                workerProcess.OutputDataReceived += OnWorkerProcessOutputDataReceived;
                workerProcess.Exited += OnWorkerProcessExited;

                // The token source lives only until the worker exits, so the timeout can trigger
                // CancelRepair only while StartAndWaitForExit is still blocking; disposing it
                // afterwards stops the pending timer.
                using (var cancellationTokenSource = new CancellationTokenSource())
                {
                    cancellationTokenSource.CancelAfter(WorkerCleanerTimeout);

                    var ct = cancellationTokenSource.Token;
                    ct.Register(() => { CancelRepair(); });
                    // Blocks this thread-pool thread until the worker exits; output and exit
                    // events reach the handlers subscribed above during this wait.
                    workerProcess.StartAndWaitForExit();
                }

                // Releases the worker after it exits; if the delayed cancel task has already
                // disposed it, the empty value makes this call do nothing.
                DisposeOfWorkerProcess();
            });

            return new DefaultResponse { Response = EResponse.Started };
        }

        /// <inheritdoc />
        public DefaultResponse CancelRepair()
        {
            // A cancel is refused when no worker is held or when a cancel has already been
            // requested.
            if (!IsBusy() || _cancelled)
            {
                _logger.Error("Cannot start cleaner. Busy:{IsBusy} Cancelled:{Cancelled}", IsBusy(), _cancelled);
                return new DefaultResponse { Response = EResponse.Error };
            }

            // Subscribers see Finished before the worker is asked to stop, and the call returns
            // Finished without waiting for the worker to exit.
            NewState?.Invoke(this, new CleanerStatusEventArgs { Status = EResponse.Finished });

            _logger.Information("Canceling clean.");
            lock (_workerProcessLockObject)
            {
                // First asks the worker to stop by itself by writing cancel to its standard input.
                _workerProcess.MatchSome(proc => proc.WriteToStandardInput("cancel"));
            }

            _cancelled = true;

            // One second later the worker is terminated if it is still held;
            // DisposeOfWorkerProcess takes the same lock again, which works because C# locks are
            // re-entrant on the same thread.
            _taskRunner.StartOnThreadPoolThread(async () =>
            {
                await _taskRunner.Delay(TimeSpan.FromSeconds(1), CancellationToken.None);

                lock (_workerProcessLockObject)
                {
                    _workerProcess.MatchSome(proc =>
                    {
                        proc.Terminate();

                        DisposeOfWorkerProcess();
                    });
                }
            });

            return new DefaultResponse { Response = EResponse.Finished };
        }

        /// <inheritdoc />
        public RepairStatusResponse GetStatus()
        {
            _logger.Verbose("GetStatus: <{Name}> {RepairedFiles} {RepairedSize}", GetType().Name, _repairedFiles,
                _repairedSize);

            var response = new RepairStatusResponse
            {
                TotalRepairedItems = _repairedFiles,
                TotalRepairedSize = _repairedSize,
                CheckedRepairItems = _checkedFiles,
                CheckedRepairSize = _checkedSize,
            };

            if (IsBusy())
            {
                // While a worker is held, a requested cancel is already reported as Finished even
                // though the process may still be shutting down.
                response.Response = _cancelled ? EResponse.Finished : EResponse.InProgress;
            }
            else
            {
                _cancelled = false;
                response.Response = EResponse.Ok;
            }

            return response;
        }

        private static string CreateParams(int snapshotId, int sessionId, bool isPaid)
        {
            // Builds the worker command line as space-separated values; for snapshot 7, session 2
            // and a paid license it yields the Cleaner task id followed by 7 2 True, because bool
            // formats as True or False.
            return $"{WorkerTaskId.Cleaner} {snapshotId} {sessionId} {isPaid}";
        }

        private bool IsBusy()
        {
            lock (_workerProcessLockObject)
            {
                return _workerProcess.HasValue();
            }
        }

        private void OnWorkerProcessExited(object sender, EventArgs e)
        {
            _logger.Verbose("OnWorkerProcessExited is called");
            // With no NewState subscriber there is nothing to notify, so the handler returns
            // before building the final event.
            if (NewState == null)
            {
                _logger.Warning("No subscribers for State change event found");
                return;
            }

            _logger.Verbose("Notify status change as Finished");
            // The final event has a null sender and carries the last counters parsed from the
            // worker's output.
            NewState?.Invoke(null,
                new CleanerStatusEventArgs
                {
                    Status = EResponse.Ok,
                    CheckedRepairItems = _checkedFiles,
                    CheckedRepairSize = _checkedSize,
                    TotalRepairedItems = _repairedFiles,
                    TotalRepairedSize = _repairedSize
                });
        }

        private void OnWorkerProcessOutputDataReceived(object sender, DataReceivedEventArgs dataReceivedEventArgs)
        {
            if (string.IsNullOrWhiteSpace(dataReceivedEventArgs.Data))
            {
                return;
            }

            _logger.Debug("Cleaner executable progress: {Data}", dataReceivedEventArgs.Data);
            var fileData = dataReceivedEventArgs.Data.Split('|');
            // Expects at least four pipe-separated numbers in the order checked files, checked
            // size, repaired files, repaired size; extra fields are ignored and shorter lines
            // raise no event. After 120|4096|3|512, GetStatus reports 120 checked items of size
            // 4096 and 3 repaired items of size 512.
            if (fileData.Length >= 4)
            {
                // A field that fails to parse sets its counter to 0, because TryParse writes the
                // default value on failure.
                long.TryParse(fileData[0], out _checkedFiles);
                long.TryParse(fileData[1], out _checkedSize);
                long.TryParse(fileData[2], out _repairedFiles);
                long.TryParse(fileData[3], out _repairedSize);

                ProgressChanged?.Invoke(this, new CleanerStatusEventArgs
                {
                    Status = EResponse.InProgress,
                    CheckedRepairItems = _checkedFiles,
                    CheckedRepairSize = _checkedSize,
                    TotalRepairedItems = _repairedFiles,
                    TotalRepairedSize = _repairedSize
                });
            }
        }

        private void DisposeOfWorkerProcess()
        {
            lock (_workerProcessLockObject)
            {
                // Unsubscribes the handlers before disposing so the disposed worker raises no more
                // events here, and sets None so IsBusy turns false and repeat calls do nothing.
                _workerProcess.MatchSome(process =>
                {
                    process.OutputDataReceived -= OnWorkerProcessOutputDataReceived;
                    process.Exited -= OnWorkerProcessExited;
                    process.Dispose();
                    _workerProcess = Maybe<IWorkerProcess>.None;
                });
            }
        }
    }
}
