/*
 * Scans the registry for one session and writes each found item to standard output as a line. Run
 * blocks in ScanRegistry, and a concurrent Cancel signals the CancellationTokenSource whose token
 * the scan received.
 */
using System;
using System.Threading;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Plugin.Interface.Worker;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Registry.Backend;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.WorkerProcessTasks
{
    [ExportEx(typeof(IWorkerProcessTask), ContractKey = WorkerTaskId.RegistryScanner)]
    internal sealed class RegistryScannerTask : IWorkerProcessTask, IDisposable
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<RegistryScannerTask>();

        private readonly IRegistryScanner _registryScanner;
        private readonly CancellationTokenSource _cancellationToken = new CancellationTokenSource();

        public RegistryScannerTask(IRegistryScanner registryScanner)
        {
            _registryScanner = registryScanner;
        }

        public int Run(string[] args)
        {
            // The first argument must parse as the integer session id. Otherwise Run returns
            // InvalidArgs.
            if (args.Length < 1 || !int.TryParse(args[0], out var sessionId))
            {
                _logger.Error("No or invalid arguments");
                return (int) ExitCodes.InvalidArgs;
            }

            try
            {
                _registryScanner.OnItemFound += OnItemFound;

                try
                {
                    _logger.Verbose("Starting scan...");
                    // A cancelled scan that returns normally still ends with Ok. Only an exception
                    // from the scanner gives Error.
                    _registryScanner.ScanRegistry(sessionId, _cancellationToken.Token);
                    _logger.Verbose("Scan finished, cancelled: {IsCancellationRequested}", _cancellationToken?.IsCancellationRequested);
                }
                finally
                {
                    // The handler is removed in finally, so it is detached even when the scan
                    // throws.
                    _registryScanner.OnItemFound -= OnItemFound;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Scan error");
                return (int) ExitCodes.Error;
            }

            return (int) ExitCodes.Ok;
        }

        public void Cancel()
        {
            _logger.Verbose("Cancelling scan");

            // ObjectDisposedException is ignored, so a Cancel arriving after Dispose has no
            // effect.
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

        /// <summary>
        /// Prints each item's ToString text, one line per item.
        /// </summary>
        private static void OnItemFound(object sender, RegistryScannerItemFoundEventArgs args)
        {
            Console.Out.WriteLine(args.Item.ToString());
        }

        /// <summary>
        /// 0 after a scan, 1 when the scan throws, and 2 for a missing or non-numeric session id.
        /// </summary>
        private enum ExitCodes
        {
            Ok = 0,
            Error = 1,
            InvalidArgs = 2
        }
    }
}
