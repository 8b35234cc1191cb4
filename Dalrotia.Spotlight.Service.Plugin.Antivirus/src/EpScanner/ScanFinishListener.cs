/*
 * Exposes the scanner's session-finished events as an observable stream of ScanStatistic values,
 * each logged as it passes through, and logs status changes at verbose level. Feed attaches to the
 * scanner's event only while something is subscribed to it, whereas the StatusChanged handler is
 * attached in the constructor and removed in Dispose.
 */
using System;
using System.Reactive.Linq;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Scanner;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.Common;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EpScanner
{
    [TransientReuse]
    [ExportEx(typeof(IScanFinishListener))]
    internal sealed class ScanFinishListener : IScanFinishListener, IDisposable
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<ScanFinishListener>(Component.Antivirus);
        private readonly IScannerApi _scanner;

        public ScanFinishListener(IScannerApi scannerApi)
        {
            _scanner = scannerApi;

            // The event is found by name through reflection, so renaming ScanSessionFinished
            // breaks this at runtime, not at compile time; each subscriber gets its own handler,
            // so the log line is written once per subscriber.
            Feed = Observable.FromEventPattern<ScanStatistic>(_scanner, "ScanSessionFinished")
                .Select(x => x.EventArgs)
                .Do(x => _logger.Information("Scan finished. ScanStatistic {@ScanStatistic}", x));

            _scanner.StatusChanged += StatusChanged;
        }

        public IObservable<ScanStatistic> Feed { get; }

        public void Dispose()
        {
            _scanner.StatusChanged -= StatusChanged;
        }

        private void StatusChanged(object? sender, ScanStatus e)
        {
            _logger.Verbose("Scan status changed. Status: {Status}", e);
        }
    }
}
