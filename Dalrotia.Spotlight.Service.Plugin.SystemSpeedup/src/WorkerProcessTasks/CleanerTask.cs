/*
 * Runs a repair as a worker process task. Run parses a snapshot id, a session id and a paid flag,
 * starts the cleaner service, and blocks until the service reports a Finished state. The
 * constructor subscribes to the cleaner's progress and state events, and each event writes one
 * pipe-separated status line to standard output. A ManualResetEvent carries the asynchronous
 * Finished notification back to the waiting Run call.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.Optimizer;
using Dalrotia.Spotlight.Service.Plugin.Interface.Worker;
using DryIocAttributes;
using Serilog;
using Dalrotia.Spotlight.Common.Utils.Logging;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.WorkerProcessTasks
{
    [ExportEx(typeof(IWorkerProcessTask), ContractKey = WorkerTaskId.SystemSpeedupCleaner)]
    public class CleanerTask : IWorkerProcessTask, IDisposable
    {
        private readonly IOptimizerCleanerService _cleaner;
        private readonly ILogger _logger = LoggerFactory.GetLogger<CleanerTask>();
        private readonly ManualResetEvent _finishedEvent = new ManualResetEvent(false);

        public CleanerTask([ImportEx(WorkerTaskId.SystemSpeedupCleaner)]IOptimizerCleanerService cleaner)
        {
            _cleaner = cleaner;
            _cleaner.ProgressChanged += CleanerOnProgressChanged;
            _cleaner.NewState += CleanerOnNewState;
        }

        ~CleanerTask()
        {
            Dispose(false);
        }

        private enum ExitCodes
        {
            Ok = 0,
            Error = 1,
            InvalidArgs = 2
        }

        /// <summary>
        /// Expects at least three arguments in order: snapshot id, session id, and a bool read by
        /// bool.TryParse, for example 12 3 true. A short list or any parse failure returns
        /// InvalidArgs (2) before the cleaner starts.
        /// </summary>
        public int Run(string[] args)
        {
            if (args.Length < 3)
            {
                _logger.Error("Not all required arguments");
                return (int)ExitCodes.InvalidArgs;
            }

            int snapshotId;
            if (!int.TryParse(args[0], out snapshotId))
            {
                _logger.Error("Cannot parse restore id");
                return (int)ExitCodes.InvalidArgs;
            }

            int sessionId;
            if (!int.TryParse(args[1], out sessionId))
            {
                _logger.Error("Cannot parse session id");
                return (int)ExitCodes.InvalidArgs;
            }

            bool isPaid;
            if (!bool.TryParse(args[2], out isPaid))
            {
                _logger.Error("Cannot parse isPaid boolean");
                return (int)ExitCodes.InvalidArgs;
            }

            // Cleared before starting so that a Finished signal left from an earlier run cannot
            // release the wait below at once.
            _finishedEvent.Reset();

            _cleaner.StartRepair(new RepairStartRepairArgs
            {
                SnapshotId = snapshotId,
                SessionId = sessionId,
                IsPaid = isPaid,
            });

            // Run returns Ok only after CleanerOnNewState sets the event; a Cancel call is passed
            // to the cleaner, and Run keeps waiting for its Finished state.
            _finishedEvent.WaitOne();

            return (int)ExitCodes.Ok;
        }

        public void Cancel()
        {
            _cleaner.CancelRepair();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// When called from the finalizer, disposing is false and the wait handle is left alone.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _finishedEvent?.Dispose();
            }
        }

        private void CleanerOnNewState(object sender, Spotlight.Plugin.SystemSpeedup.Interface.Events.CleanerStatusEventArgs e)
        {
            // The event is set before the status line is printed, so the final line may be written
            // while Run is already returning.
            if (e.Status == Spotlight.Common.Interface.Response.EResponse.Finished)
            {
                _finishedEvent.Set();
            }

            ReportProgress(e);
        }

        private void CleanerOnProgressChanged(object sender, Spotlight.Plugin.SystemSpeedup.Interface.Events.CleanerStatusEventArgs e)
        {
            ReportProgress(e);
        }

        private void ReportProgress(Spotlight.Plugin.SystemSpeedup.Interface.Events.CleanerStatusEventArgs args)
        {
            // The line format is checked items|checked size|repaired items|repaired size, for
            // example 40|1048576|38|1000000.
            string msg = string.Join("|", new object[] { 
                args.CheckedRepairItems, 
                args.CheckedRepairSize, 
                args.TotalRepairedItems, 
                args.TotalRepairedSize });

            Console.Out.WriteLine(msg);
        }
    }
}
