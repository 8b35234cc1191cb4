/*
 * Holds a running scan that was cancelled: its id, args, queued time and scan result, plus a
 * finish time read from the clock when the state is built. Retry puts a new queued state, built
 * from this one, into the queue in its place, and does so at most once per instance.
 */
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using Serilog;

// ReSharper disable once CheckNamespace
namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.ScanQueue.States
{
    internal class CanceledScan : ICanceledScan
    {
        /// <summary>
        /// Set after the first Retry, so later calls only log and return.
        /// </summary>
        private bool _alreadyRetried;

        private readonly IStateFactory _stateFactory;
        private readonly IInternalScanQueue _queue;
        private readonly ILogger _logger = LoggerFactory.GetLogger<CanceledScan>(Component.Antivirus);

        public CanceledScan(
            IRunningScan from,
            IStateFactory stateFactory,
            IInternalScanQueue queue, 
            ScanFinishedDto result,
            IClock clock)
        {
            Id = from.Id;
            Args = from.Args;
            QueuedTimestamp = from.QueuedTimestamp;
            // The finish time is when this state object is created, not when the scan actually
            // stopped.
            FinishedTimestamp = clock.Now;
            _stateFactory = stateFactory;
            _queue = queue;
            Result = result;
        }

        public ScanFinishedDto Result { get; }
        public string Id { get; }
        public AntivirusScanArgs Args { get; }
        public System.DateTime QueuedTimestamp { get; }
        public System.DateTime FinishedTimestamp { get; }

        public void Retry()
        {
            if (_alreadyRetried)
            {
                _logger.Information("Scan was already retried. Id: {Id}", Id);
                return;
            }

            _logger.Information("Retrying canceled scan. Id: {Id}", Id);
            // The queued state is built from this one before this one is removed; the queue then
            // removes this state and adds the new one.
            var newState = _stateFactory.Queued(this);
            _queue.Remove(this);
            _queue.Add(newState);
            // The flag is set only after the queue calls return, so if Remove or Add throws, a
            // later Retry runs again.
            _alreadyRetried = true;
        }
    }
}
