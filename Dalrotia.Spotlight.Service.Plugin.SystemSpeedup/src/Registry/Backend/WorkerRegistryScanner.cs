/*
 * Runs a registry scan in a separate worker process and turns each non-blank line of its output
 * into an item event. ScanRegistry creates the worker and subscribes to its output. It then arms a
 * cancellation that fires on caller cancellation or on timeout, and blocks until the process
 * exits. Cancelling writes "cancel" to the worker's standard input and waits for the worker to end
 * on its own; the process is not killed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Worker;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Utils.Extensions;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Registry.Backend
{
    /// <summary>
    /// TransientReuse gives each resolution its own instance, so OnItemFound subscribers are tied
    /// to the scanner they resolved.
    /// </summary>
    [ExportEx(typeof(IWorkerRegistryScanner)), TransientReuse]
    internal class WorkerRegistryScanner : IWorkerRegistryScanner
    {
        private readonly IWorkerProcessFactory _workerProcessFactory;
        private readonly ILogger _logger = LoggerFactory.GetLogger<WorkerRegistryScanner>();
        public event EventHandler<RegistryScannerItemFoundEventArgs> OnItemFound;

        public WorkerRegistryScanner(IWorkerProcessFactory workerProcessFactory)
        {
            _workerProcessFactory = workerProcessFactory;
        }
        
        /// <summary>
        /// Failures writing to standard input are logged and swallowed, so an exception cannot
        /// escape the cancellation callback that invokes this.
        /// </summary>
        private void CancelScan(IWorkerProcess workerProcess)
        {
            try
            {
                _logger.Verbose("Cancelling scanning");
                workerProcess.WriteToStandardInput("cancel");
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to cancel scanning");
            }
        }


        public bool ScanRegistry(int sessionId, CancellationToken cancellationToken, TimeSpan timeout)
        {
            // The resources are disposed in reverse order: the output subscription first, then the
            // token source, then the worker process.
            using (var workerProcess = _workerProcessFactory.Create($"RegistryScanner {sessionId}"))
            using (var timeoutCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            using (Observable.FromEventPattern<DataReceivedEventArgs>(workerProcess, "OutputDataReceived")
                .Subscribe(OnWorkerProcessOutputDataReceived))
            {
                // The linked source cancels when the caller's token is cancelled or when the
                // timeout elapses, whichever comes first. For example, with a timeout of ten
                // minutes, a scan still running after ten minutes receives "cancel".
                timeoutCancellationTokenSource.CancelAfter(timeout);
                timeoutCancellationTokenSource.Token.Register(() => CancelScan(workerProcess));

                _logger.Verbose("Scanning for items");
                // Success means only that the process started and exited, so cancelled and
                // timed-out runs also return true. False means the process failed to start.
                if (workerProcess.StartAndWaitForExit() != ProcessStartResult.Success)
                {
                    _logger.Error("Failed to start worker process");
                    return false;
                }
                _logger.Verbose("Scanning finished");
                return true;
            }
        }

        /// <summary>
        /// Null or blank lines are skipped. A parse failure, or an exception from an OnItemFound
        /// handler, is logged and only that line is lost, so later lines are still processed.
        /// </summary>
        private void OnWorkerProcessOutputDataReceived(EventPattern<DataReceivedEventArgs> @event)
        {
            if (string.IsNullOrWhiteSpace(@event.EventArgs.Data))
            {
                return;
            }
            
            try
            {
                OnItemFound?.Invoke(this, new RegistryScannerItemFoundEventArgs(
                    RegistryScannerItem.Parse(@event.EventArgs.Data)));
            }
            catch (Exception e)
            {
                _logger.Error(e, "Failed to process received item");
            }
        }
    }
}
