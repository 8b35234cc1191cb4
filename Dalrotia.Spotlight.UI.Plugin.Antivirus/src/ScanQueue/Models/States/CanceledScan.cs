/*
 * Holds a canceled scan's id, arguments, timestamps and result, copied from a queue item, and lets
 * the user ask the service to retry it. Retry sends a Retry action for this session id. When the
 * response is not a success it is only logged: no exception is thrown and no value is returned.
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
    class CanceledScan : ICanceledScan
    {
        private readonly IScanQueueServiceClient _client;
        private readonly ILogger _logger = LoggerFactory.GetLogger<CanceledScan>(Component.ScanMgmt);

        public CanceledScan(QueueItem item, IScanQueueServiceClient client)
        {
            Id = item.SessionId;
            Args = item.Args;
            QueuedTimestamp = item.QueuedTimestamp;
            FinishedTimestamp = item.FinishedTimeStamp;
            Result = item.FinishedScanResult;
            _client = client;
        }

        public string Id { get; set; }
        public AntivirusScanArgs Args { get; set; }
        public DateTime QueuedTimestamp { get; set; }
        /// <summary>
        /// Has no setter, so the constructor is the only place this value is set.
        /// </summary>
        public DateTime FinishedTimestamp { get; }
        public ScanFinishedDto Result { get; set; }

        public void Retry()
        {
            var response = _client.ChangeScan(new ScanQueueItemActionArgs
            {
                SessionId = Id,
                RequiredAction = ScanQueueItemActionArgs.Action.Retry
            });

            if (response.Response != EResponse.Success)
            {
                // The session id is passed as a structured log property.
                _logger.Information("Could not send request to service to retry current canceled scan. Id: {Id}", Id);
            }
        }
    }
}
