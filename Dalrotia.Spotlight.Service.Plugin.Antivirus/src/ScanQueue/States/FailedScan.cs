/*
 * Holds a running scan that failed: its id, args and queued time, with a finish time read from the
 * clock at construction. Unlike a cancelled scan it keeps no result. Retry swaps this state in the
 * queue for a new queued state built from it, at most once per instance.
 */
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using Serilog;

// ReSharper disable once CheckNamespace
namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.ScanQueue.States
{
    internal class FailedScan : IFailedScan
    {
        /// <summary>
        /// After the first Retry, further calls only log.
        /// </summary>
        private bool _alreadyRetried;

        private readonly IStateFactory _stateFactory;
        private readonly IInternalScanQueue _queue;
        private readonly ILogger _logger = LoggerFactory.GetLogger<FailedScan>(Component.Antivirus);

        public FailedScan(IRunningScan from, IStateFactory stateFactory, IInternalScanQueue queue, IClock clock)
        {
            Id = from.Id;
            Args = from.Args;
            QueuedTimestamp = from.QueuedTimestamp;
            // The finish time is taken when this state is built from the running scan.
            FinishedTimestamp = clock.Now;
            _stateFactory = stateFactory;
            _queue = queue;
        }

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

            _logger.Information("Retrying failed scan. Id: {Id}", Id);
            // Removal and addition use the same queue, with the new queued state built from this
            // state's data.
            var newState = _stateFactory.Queued(this);
            _queue.Remove(this);
            _queue.Add(newState);
            _alreadyRetried = true;
        }
    }
}
