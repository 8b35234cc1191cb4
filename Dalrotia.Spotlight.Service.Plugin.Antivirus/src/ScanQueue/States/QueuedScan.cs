/*
 * A scan waiting in the queue. Start asks the factory for a running state and has the queue
 * replace this one with it. Cancel asks the factory for a canceled state and removes this one from
 * the queue. Each of these transitions is guarded by its own interlock, so repeat calls only log;
 * RunNext is passed straight to the queue with no guard.
 */
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using Serilog;

// ReSharper disable once CheckNamespace
namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.ScanQueue.States
{
    internal class QueuedScan : IQueuedScan
    {
        private readonly IInternalScanQueue _queue;
        private readonly IStateFactory _stateFactory;
        private readonly ILogger _logger = LoggerFactory.GetLogger<QueuedScan>(Component.Antivirus);
        /// <summary>
        /// Two separate interlocks: the start guard does not block Cancel, and the cancel guard
        /// does not block Start.
        /// </summary>
        private readonly RunOnceInterlock _startOnce = new RunOnceInterlock();
        private readonly RunOnceInterlock _cancelOnce = new RunOnceInterlock();

        public QueuedScan(
            IInternalScanQueue queue, 
            IStateFactory stateFactory,
            string sessionId,
            AntivirusScanArgs args, 
            System.DateTime queuedTimestamp)
        {
            _queue = queue;
            _stateFactory = stateFactory;
            Args = args;
            Id = sessionId;
            QueuedTimestamp = queuedTimestamp;
        }

        public string Id { get; }
        public AntivirusScanArgs Args { get; }
        public System.DateTime QueuedTimestamp { get; }
        /// <summary>
        /// A queued scan has not finished, so it reports DateTime.MinValue.
        /// </summary>
        public System.DateTime FinishedTimestamp => System.DateTime.MinValue;

        public void Start()
        {
            if (_startOnce.DidNotRun)
            {
                // The running state is built from this one, then swapped into the queue in this
                // one's place.
                var runningState = _stateFactory.Running(this);
                _queue.Replace(this, runningState);
                _logger.Information("Starting scan. Id: {Id}", Id);
            }
            else
            {
                _logger.Information("Scan already started. Id: {Id}", Id);
            }
        }

        public void RunNext()
        {
            // No guard here, so every call reaches the queue.
            _queue.RunNext(this);
        }

        public void Cancel()
        {
            if (_cancelOnce.DidNotRun)
            {
                _logger.Information("Cancelling scan. Id: {Id}", Id);
                // The queue is only told to remove this scan; the state returned by the factory is
                // not added to the queue here.
                _stateFactory.Canceled(this);
                _queue.Remove(this);
            }
            else
            {
                _logger.Information("Scan already cancelled. Id: {Id}", Id);
            }
        }
    }
}
