/*
 * Represents the scan that is currently running in the queue, built from a QueueItem snapshot. The
 * constructor subscribes to the client's RunningScanProgress event. Only events whose SessionId
 * equals this scan's Id are pushed into ProgressFeed. Stop asks the service to cancel the session
 * and only logs a failed response. Dispose removes the event handler, so the client stops holding
 * this instance.
 */
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Communication;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using Serilog;
using System;
using System.Reactive.Subjects;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.Models.States
{
    internal sealed class RunningScan : IRunningScan
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<RunningScan>(Dalrotia.Spotlight.Common.Utils.Logging.Component.SpotlightAntivirusPlugin);

        private readonly IScanQueueServiceClient _client;
        /// <summary>
        /// A BehaviorSubject gives each new subscriber the latest progress at once. Its first value
        /// is null, so subscribers see null until the first matching progress event arrives.
        /// </summary>
        private readonly BehaviorSubject<ScanProgressDto> _progressFeed = new BehaviorSubject<ScanProgressDto>(null);

        public RunningScan(QueueItem item, IScanQueueServiceClient client)
        {
            Id = item.SessionId;
            Args = item.Args;
            QueuedTimestamp = item.QueuedTimestamp;
            FinishedTimestamp = item.FinishedTimeStamp;
            _client = client;

            // The subscription lives until Dispose; progress from other sessions is dropped in
            // OnProgress.
            _client.RunningScanProgress += OnProgress;
        }

        public string Id { get; }

        public AntivirusScanArgs Args { get; }

        public DateTime QueuedTimestamp { get; }

        public DateTime FinishedTimestamp { get; }

        public IObservable<ScanProgressDto> ProgressFeed => _progressFeed;

        public void Stop()
        {
            var response = _client.ChangeScan(new ScanQueueItemActionArgs
            {
                SessionId = Id,
                RequiredAction = ScanQueueItemActionArgs.Action.Cancel
            });

            if (response.Response != EResponse.Success)
                _logger.Information("Could not send request to service to stop current running scan. Id: {Id}", Id);
        }

        public void Dispose()
        {
            _client.RunningScanProgress -= OnProgress;
        }

        private void OnProgress(object sender, RunningScanProgressChangedEventArgs e)
        {
            if (e.SessionId == Id)
                _progressFeed.OnNext(e.Progress);
        }
    }
}
