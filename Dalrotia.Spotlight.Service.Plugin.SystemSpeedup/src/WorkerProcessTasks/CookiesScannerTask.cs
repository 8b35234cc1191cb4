/*
 * Scans browsers for cookies as a worker process task and streams each cookie found to standard
 * output, one serialized line per item. Run parses a session id, hooks the scanner's OnItemFound
 * event, runs ScanBrowsers with a token that Cancel can trip from another thread, then unhooks the
 * handler and disposes the scanner. The task owns the cancellation source and releases it in
 * Dispose.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading;
using Dalrotia.Spotlight.Service.Plugin.Interface.Worker;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Cookies.Backend;
using DryIocAttributes;
using Serilog;
using Dalrotia.Spotlight.Common.Utils.Logging;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.WorkerProcessTasks
{
    [ExportEx(typeof(IWorkerProcessTask), ContractKey = WorkerTaskId.SystemSpeedupCookiesScan)]
    internal sealed class CookiesScannerTask : IWorkerProcessTask, IDisposable
    {
        private readonly IBrowserCookiesScanner _browserCookiesScanner;
        private readonly ICookieInfoSerializer _cookieInfoSerializer;
        private readonly ILogger _logger = LoggerFactory.GetLogger<CookiesScannerTask>();
        private readonly CancellationTokenSource _cancellationToken = new CancellationTokenSource();

        private enum ExitCodes
        {
            Ok = 0,
            Error = 1,
            InvalidArgs = 2
        }

        public CookiesScannerTask(IBrowserCookiesScanner browserCookiesScanner, ICookieInfoSerializer cookieInfoSerializer)
        {
            _browserCookiesScanner = browserCookiesScanner;
            _cookieInfoSerializer = cookieInfoSerializer;
        }

        public int Run(string[] args)
        {
            // The only argument is the session id; a missing or unparsable one returns InvalidArgs
            // (2).
            if (args.Length < 1 || !int.TryParse(args[0], out int sessionId))
            {
                _logger.Error("No or invalid arguments");

                return (int) ExitCodes.InvalidArgs;
            }

            try
            {
                _browserCookiesScanner.OnItemFound += OnItemFound;

                try
                {
                    _logger.Verbose("Starting scan...");
                    // The scanner is disposed as soon as ScanBrowsers returns or throws. The
                    // finally below then unhooks the handler, and any exception becomes Error (1).
                    using (_browserCookiesScanner)
                    {
                        _browserCookiesScanner.ScanBrowsers(sessionId, _cancellationToken.Token);
                    }

                    // A scan that ends by cancellation without throwing still returns Ok; only
                    // this logged flag tells the two cases apart.
                    _logger.Verbose("Scan finished, cancelled: {IsCancellationRequested}", _cancellationToken?.IsCancellationRequested);
                }
                finally
                {
                    _browserCookiesScanner.OnItemFound -= OnItemFound;
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Scan error");

                return (int) ExitCodes.Error;
            }

            return (int) ExitCodes.Ok;
        }

        public void Cancel()
        {
            _logger.Verbose("Cancelling scan");

            // A Cancel that arrives after Dispose finds the source disposed; that exception is
            // swallowed, so the late call has no effect.
            try
            {
                _cancellationToken?.Cancel();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        public void Dispose()
        {
            _cancellationToken?.Dispose();
        }

        private void OnItemFound(object sender, CookieFoundEventArgs args)
        {
            // Each cookie becomes one line in the serializer's string form, which
            // CookiesResolverTask reads back line by line.
            Console.Out.WriteLine(_cookieInfoSerializer.ToString(args.Item));
        }
    }
}
