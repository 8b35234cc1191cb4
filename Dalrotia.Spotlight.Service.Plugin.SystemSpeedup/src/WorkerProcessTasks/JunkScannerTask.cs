/*
 * Runs a junk scan for one session and streams running totals to standard output. Run checks the
 * backend and the session id in args[0], then hands a ScannerResult to the backend as its
 * callback. ScannerResult stores each found file through DatabaseHelper, keeps count and size
 * totals, and raises ProgressChanged, on which Run prints a summary line. The priority switches
 * only produce a warning, and the scan starts the same way regardless.
 */
using System;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services;
using Dalrotia.Spotlight.Service.Database;
using Dalrotia.Spotlight.Service.Plugin.Interface.Worker;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Database;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Interfaces;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.WorkerProcessTasks
{
    [ExportEx(typeof(IWorkerProcessTask), ContractKey = WorkerTaskId.JunkScanner)]
    public class JunkScannerTask : IWorkerProcessTask
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<JunkScannerTask>();

        private readonly IJunkScannerBackend _scannerBackend;
        private readonly IExclusionListService _exclusionListService;
        private readonly IDatabaseProvider _dbProvider;

        public JunkScannerTask(IJunkScannerBackend scannerBackend, IExclusionListService exclusionListService, IDatabaseProvider dbProvider)
        {
            _scannerBackend = scannerBackend;
            _exclusionListService = exclusionListService;
            _dbProvider = dbProvider;
        }

        public int Run(string[] args)
        {
            if (_scannerBackend == null)
            {
                _logger.Error("IScannerBackend could not be resolved");
                return (int) ExitCodes.Error;
            }
            if (args.Length < 1)
            {
                _logger.Error("No arguments");
                return (int) ExitCodes.InvalidArgs;
            }
            // The session id must be the first argument. It scopes both the stored results and the
            // backend scan.
            if (!int.TryParse(args[0], out var sessionId))
            {
                _logger.Error("Cannot parse session id");
                return (int) ExitCodes.InvalidArgs;
            }
            var scannerStartPriority = GetPriorityFromArgs(args);
            if (scannerStartPriority != ScannerStartPriority.Normal)
            {
                _logger.Warning(
                    "{RequestedPriority} priority is not supported, starting scan with {Priority} priority.",
                    scannerStartPriority, ScannerStartPriority.Normal);
            }
            // Constructing ScannerResult deletes the session's earlier result collections before
            // any item arrives. The using block disposes the helper before the database is
            // released below.
            using (var result = new ScannerResult(_dbProvider.GetDatabase(DatabaseType.Junk, false), _exclusionListService, sessionId))
            {
                // Prints one line per progress event in the ToString format, for example
                // "1|100|2|150|42.5".
                EventHandler<EventArgs> printResult = (sender, e) =>
                {
                    var resultString = result.ToString();

                    Console.Out.WriteLine(resultString);
                };

                result.ProgressChanged += printResult;

                _scannerBackend.ScanForItems(result, sessionId);

                result.ProgressChanged -= printResult;

                // A final print after unsubscribing writes the totals as they stand when
                // ScanForItems returns, even if items arrived after the last progress event.
                printResult(this, EventArgs.Empty);
            }

            _dbProvider.ReleaseDatabase(DatabaseType.Junk);

            return (int) ExitCodes.Ok;
        }

        public void Cancel()
        {
            // The null-conditional covers an unresolved backend, the same case Run reports as
            // Error.
            _scannerBackend?.Cancel();
        }

        private ScannerStartPriority GetPriorityFromArgs(string[] args)
        {
            var priority = ScannerStartPriority.Normal;

            // "/lowPriority" is checked first, so Low wins if both switches are given. Matching
            // ignores case.
            if (args.Contains("/lowPriority", StringComparer.OrdinalIgnoreCase))
            {
                priority = ScannerStartPriority.Low;
            }
            else if (args.Contains("/highPriority", StringComparer.OrdinalIgnoreCase))
            {
                priority = ScannerStartPriority.High;
            }
            return priority;
        }

        /// <summary>
        /// Serves as the backend callback: found items go to the database and into four running
        /// totals, and progress updates raise ProgressChanged. The totals only grow over the life
        /// of an instance.
        /// </summary>
        private sealed class ScannerResult : IJunkScannerCallback, IDisposable
        {
            private readonly DatabaseHelper _dbHelper;

            public long DefaultItemsCount { get; private set; }
            public long DefaultItemsSize { get; private set; }
            public long AllItemsCount { get; private set; }
            public long AllItemsSize { get; private set; }
            public double Progress { get; set; }

            public event EventHandler<EventArgs> ProgressChanged;

            public ScannerResult(IDatabaseService databaseService, IExclusionListService exclusionListService, int sessionId)
            {
                _dbHelper = new DatabaseHelper(databaseService, exclusionListService, sessionId);
                _dbHelper.DeleteResultCollections();
            }

            public void OnItemFound(ResultItem item)
            {
                // Only FileResultItem instances are stored and counted. Other result items are
                // ignored.
                if (item is FileResultItem fileResultItem)
                {
                    OnItemFound(fileResultItem);
                }
            }

            public void OnProgress(double progress, string location)
            {
                Progress = progress;

                // A value above 99.99, such as 100, saves the collections list, while 99.5 does
                // not.
                if (progress > 99.99)
                {
                    _dbHelper.SaveCollectionsList();
                }

                ProgressChanged?.Invoke(this, EventArgs.Empty);
            }

            public override string ToString()
            {
                // The fields come in a fixed order: default count, default size, all count, all
                // size, progress.
                return string.Join("|", new object[]
                {
                    DefaultItemsCount,
                    DefaultItemsSize,
                    AllItemsCount,
                    AllItemsSize,
                    Progress
                });
            }

            public void Dispose()
            {
                _dbHelper.Dispose();
            }

            /// <summary>
            /// An item the helper refuses to add is not counted at all. A default-checked item
            /// counts in both totals. With a 100-byte checked file and a 50-byte unchecked one, the
            /// defaults are 1 and 100 and all items are 2 and 150.
            /// </summary>
            private void OnItemFound(FileResultItem item)
            {
                if (!_dbHelper.AddItem(item))
                {
                    return;
                }

                if (item.DefaultChecked)
                {
                    DefaultItemsCount++;
                    DefaultItemsSize += item.Size;
                }

                AllItemsCount++;
                AllItemsSize += item.Size;
            }
        }

        /// <summary>
        /// 0 for a completed scan, 1 when the backend is missing, and 2 for an absent or
        /// non-numeric session id.
        /// </summary>
        private enum ExitCodes
        {
            Ok = 0,
            Error = 1,
            InvalidArgs = 2
        }
    }
}
