/*
 * Represents a scan waiting in the scan queue, built from a QueueItem snapshot. The queue service
 * client is used to act on it by session id. RunNext asks the service to move it to the front, and
 * Cancel asks it to remove the item. A failed response is only logged and not thrown, so callers
 * learn nothing from the call itself. Start is not supported in this state and throws
 * NotSupportedException.
 */
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Communication;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using Serilog;
using System;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.Models.States
{
    internal class QueuedScan : IQueuedScan
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<QueuedScan>(Dalrotia.Spotlight.Common.Utils.Logging.Component.SpotlightAntivirusPlugin);
        private readonly IScanQueueServiceClient _client;

        public QueuedScan(QueueItem item, IScanQueueServiceClient client)
        {
            Id = item.SessionId;
            Args = item.Args;
            QueuedTimestamp = item.QueuedTimestamp;
            FinishedTimestamp = item.FinishedTimeStamp;
            _client = client;
        }

        public string Id { get; set; }

        public AntivirusScanArgs Args { get; set; }

        public DateTime QueuedTimestamp { get; set; }

        public DateTime FinishedTimestamp { get; }

        public void RunNext()
        {
            // The session id taken from the QueueItem identifies the item to the service.
            var response = _client.ChangeScan(new ScanQueueItemActionArgs
            {
                SessionId = Id,
                RequiredAction = ScanQueueItemActionArgs.Action.RunNext
            });

            if (response.Response != EResponse.Success)
                _logger.Information("Request failed. Request: Run next current queued scan. Id: {Id}", Id);
        }


        public void Cancel()
        {
            // Cancelling a queued scan sends the Remove action, not Cancel; RunningScan.Stop uses
            // Cancel.
            var response = _client.ChangeScan(new ScanQueueItemActionArgs
            {
                SessionId = Id,
                RequiredAction = ScanQueueItemActionArgs.Action.Remove
            });

            if (response.Response != EResponse.Success)
                _logger.Information("Request failed. Request: Cancel current queued scan. Id: {Id}", Id);
        }

        public void Start()
        {
            throw new NotSupportedException();
        }
    }
}
