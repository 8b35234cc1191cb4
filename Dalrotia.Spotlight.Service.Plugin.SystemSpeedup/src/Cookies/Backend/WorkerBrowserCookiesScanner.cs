/*
 * Runs the cookie scan in a separate worker process and turns each line it prints into an
 * OnItemFound event. The worker is started with the CookiesScanner verb and the session id. Every
 * non-blank standard output line is parsed with ICookieInfoSerializer. Cancellation, whether from
 * the caller or from the timeout, reaches the worker as a "cancel" line on its standard input.
 */
using System;
using System.Diagnostics;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Worker;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Cookies.Backend
{
    [ExportEx(typeof(IWorkerBrowserCookiesScanner))]
    [TransientReuse]
    internal class WorkerBrowserCookiesScanner : IWorkerBrowserCookiesScanner
    {
        private readonly IWorkerProcessFactory _workerProcessFactory;
        private readonly ICookieInfoSerializer _cookieInfoSerializer;
        private readonly ILogger _logger = LoggerFactory.GetLogger<WorkerBrowserCookiesScanner>();

        public WorkerBrowserCookiesScanner(IWorkerProcessFactory workerProcessFactory,
                                           ICookieInfoSerializer cookieInfoSerializer)
        {
            _workerProcessFactory = workerProcessFactory;
            _cookieInfoSerializer = cookieInfoSerializer;
        }

        public event EventHandler<CookieFoundEventArgs> OnItemFound;

        public bool ScanBrowsers(int sessionId, CancellationToken cancellationToken, TimeSpan timeout)
        {
            // Disposal runs in reverse order, so the output subscription ends first and the
            // process is disposed last.
            using (var workerProcess = _workerProcessFactory.Create(string.Format("{0} {1}", "CookiesScanner", sessionId)))
            using (var linkedCancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            using (Observable.FromEventPattern<DataReceivedEventArgs>(workerProcess, "OutputDataReceived").Subscribe(OnWorkerProcessOutputDataReceived))
            {
                // The linked source fires for the caller's token or the timeout, whichever comes
                // first, and both paths go through CancelScan.
                linkedCancellationTokenSource.CancelAfter(timeout);
                linkedCancellationTokenSource.Token.Register(() => CancelScan(workerProcess), false);

                _logger.Verbose("Scanning for items");

                // This call blocks until the worker exits, and output events arrive during the
                // wait. True means the worker ran to exit, not that it found items or finished
                // without being cancelled.
                if (workerProcess.StartAndWaitForExit() != ProcessStartResult.Success)
                {
                    _logger.Error("Failed to start worker process");
                    return false;
                }

                _logger.Verbose("Scanning finished");
                return true;
            }
        }

        private void OnWorkerProcessOutputDataReceived(EventPattern<DataReceivedEventArgs> @event)
        {
            // Blank lines are skipped. A line not in the serializer's TypeName:json form is logged
            // and dropped without stopping the scan.
            if (string.IsNullOrWhiteSpace(@event.EventArgs.Data))
            {
                return;
            }

            try
            {
                var item = _cookieInfoSerializer.FromString(@event.EventArgs.Data);
                OnItemFound?.Invoke(this, new CookieFoundEventArgs(item));
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Failed to process received item");
            }
        }

        private void CancelScan(IWorkerProcess workerProcess)
        {
            try
            {
                _logger.Verbose("Cancelling scanning");
                // A failure to write the cancel line is logged rather than thrown.
                workerProcess.WriteToStandardInput("cancel");
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Failed to cancel scanning");
            }
        }
    }
}
