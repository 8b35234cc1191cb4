/*
 * Holds a failed scan's id, arguments and timestamps, copied from a queue item, and lets the user
 * ask the service to run it again. Unlike a canceled scan, Retry here sends the ReDetectRestart
 * action. A response that is not a success is only logged, and the caller gets no signal.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Communication;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using Serilog;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.Models.States
{
    class FailedScan : IFailedScan
    {
        private readonly IScanQueueServiceClient _client;
        private readonly ILogger _logger = LoggerFactory.GetLogger<FailedScan>(Component.ScanMgmt);

        public FailedScan(QueueItem item, IScanQueueServiceClient client)
        {
            Id = item.SessionId;
            Args = item.Args;
            QueuedTimestamp = item.QueuedTimestamp;
            FinishedTimestamp = item.FinishedTimeStamp;
            _client = client;
        }

        public string Id { get; set; }
        public AntivirusScanArgs Args { get; set; }
        /// <summary>
        /// The constructor does not fill this from the queue item, so it stays null unless set
        /// later.
        /// </summary>
        public ScanFinishedDto Result { get; set; }
        public DateTime QueuedTimestamp { get; set; }
        public DateTime FinishedTimestamp { get; }

        public void Retry()
        {
            var response = _client.ChangeScan(new ScanQueueItemActionArgs
            {
                SessionId = Id,
                RequiredAction = ScanQueueItemActionArgs.Action.ReDetectRestart
            });

            if (response.Response != EResponse.Success)
            {
                _logger.Information("Could not send request to service to retry current failed scan. Id: {Id}", Id);
            }
        }
    }
}
