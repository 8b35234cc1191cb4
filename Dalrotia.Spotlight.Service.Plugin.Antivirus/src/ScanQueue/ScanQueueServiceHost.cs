/*
 * Exposes the on-demand scan queue to remote clients. Reads return sessions as serializable
 * QueueItems whose State is the name of the state interface they match, and ChangeScan applies an
 * action only when the session is in the state that action needs. Queue changes and running-scan
 * progress are raised as local events, which the constructor forwards to clients through
 * SendEvent. Progress subscriptions are made only inside GetQueue and are rebuilt on each call, so
 * progress for a newly running scan flows only after a client calls GetQueue again; Dispose
 * releases them.
 */
using System;
using System.Linq;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Communication;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using DryIocAttributes;
using Serilog;

// ReSharper disable once CheckNamespace
namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.ScanQueue
{
    [ExportEx(typeof(IScanQueueServiceHost))]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "TooManyDependencies")]
    internal sealed class ScanQueueServiceHost : HostBaseService, IScanQueueServiceHost
    {
        protected override Type ClientServiceType { get; } = typeof(IScanQueueServiceClient);

        private readonly IScanQueue _queue;
        private readonly ILogger _logger = LoggerFactory.GetLogger<ScanQueueServiceHost>(Component.Antivirus);

        /// <summary>
        /// Holds the progress subscriptions for the scans that were running at the last GetQueue
        /// call; GetQueue clears and rebuilds it, and Dispose disposes it.
        /// </summary>
        private readonly System.Reactive.Disposables.CompositeDisposable _runningScansSubscriptions =
            new System.Reactive.Disposables.CompositeDisposable();

        public ScanQueueServiceHost(IScanQueueFactory scanQueueFactory, IHostCommunicationService communication) : base(communication)
        {
            // The host works only with the factory's on-demand queue.
            _queue = scanQueueFactory.OnDemandScanQueue;
            // Each event is forwarded with its own name as the message name, so renaming an event
            // changes what clients receive.
            QueueChanged += (sender, args) => SendEvent(nameof(QueueChanged), args);
            RunningScanProgress += (sender, args) => SendEvent(nameof(RunningScanProgress), args);
            // Every emission of Changed raises QueueChanged with empty args; the emitted value
            // itself is ignored.
            _queue.Changed.Subscribe(x => OnQueueChanged());
        }

        public event EventHandler<DefaultArgs> QueueChanged;

        public event EventHandler<RunningScanProgressChangedEventArgs> RunningScanProgress;

        public GetQueueItemResponse GetQueueItem(GetQueueItemRequest request)
        {
            // An unknown id gives a response whose Item is null, not an error.
            var scanSession = _queue.GetScanSessionById(request.SessionId);
            var item = scanSession != null ? ToSerializable(scanSession) : null;

            return new GetQueueItemResponse { Item = item };
        }

        public GetQueueResponse GetQueue()
        {
            // One snapshot feeds both the subscription pass and the returned list, so both see the
            // same sessions.
            var sessions = _queue.ScanSessionsSnapshot;

            // Clearing disposes the earlier subscriptions, so a scan that was running before but
            // is not running now stops reporting progress here.
            _runningScansSubscriptions.Clear();
            // Each running scan's ProgressFeed is subscribed, and its progress is tagged with that
            // scan's Id before being raised.
            sessions
                .OfType<IRunningScan>()
                .Select(r => r.ProgressFeed.Subscribe(p => OnScanProgress(r.Id, p)))
                .ForEach(d => _runningScansSubscriptions.Add(d));

            // A session in a state ToSerializable does not recognise becomes a null entry in the
            // list.
            var items = sessions.Select(x => ToSerializable(x)).ToList();

            return new GetQueueResponse { Items = items, Response = EResponse.Ok };
        }

        /// <summary>
        /// Always returns Ok, even when the session is missing or the action does not fit its
        /// state; in those cases the request is only logged.
        /// </summary>
        public DefaultResponse ChangeScan(ScanQueueItemActionArgs args)
        {
            var sessionId = args.SessionId;
            var scanSession = _queue.GetScanSessionById(sessionId);
            if (scanSession == null)
            {
                _logger.Information("Scan session with Id : {Id} is already removed.", sessionId);
                return DefaultResponse.Ok;
            }

            switch (args.RequiredAction)
            {
                // Each case also checks the session's state, so a mismatch falls through to
                // default; for example, Pause on a queued scan is only logged.
                case ScanQueueItemActionArgs.Action.Pause when scanSession is IRunningScan runningScan:
                    runningScan.Stop();
                    break;

                case ScanQueueItemActionArgs.Action.QueuedScan_Cancel when scanSession is IQueuedScan nextScan:
                    nextScan.Cancel();
                    break;

                // Delegates to the queue's RunNext with this session.
                case ScanQueueItemActionArgs.Action.ResumeOrRunImmediately when scanSession is IQueuedScan nextScan2:
                    nextScan2.RunNext();
                    break;

                case ScanQueueItemActionArgs.Action.FailedScan_Retry when scanSession is IFailedScan failedScan:
                    failedScan.Retry();
                    break;

                case ScanQueueItemActionArgs.Action.RetryCanceled when scanSession is ICanceledScan cancelledScan:
                    cancelledScan.Retry();
                    break;

                default:
                    _logger.Information(
                        "Could not handle. Action: {Action}, Current state: {State}",
                        args.RequiredAction,
                        scanSession.GetType());

                    break;
            }

            return DefaultResponse.Ok;
        }

        public void Dispose()
        {
            _runningScansSubscriptions.Dispose();
        }

        private void OnScanProgress(string sessionId, ScanProgressDto p)
        {
            RunningScanProgress?.Invoke(
                this,
                new RunningScanProgressChangedEventArgs { SessionId = sessionId, Progress = p });
        }

        private void OnQueueChanged()
        {
            QueueChanged?.Invoke(this, new DefaultArgs());
        }

        /// <summary>
        /// Cases are tested in order and the first match sets State. Only finished and canceled
        /// scans carry a Result; any other state type yields null.
        /// </summary>
        private static QueueItem ToSerializable(IScanSessionState scanSessionState)
        {
            var serializable = new QueueItem
            {
                SessionId = scanSessionState.Id,
                Args = scanSessionState.Args,
                FinishedTimeStamp = scanSessionState.FinishedTimestamp
            };

            switch (scanSessionState)
            {
                case IQueuedScan _:
                    serializable.State = nameof(IQueuedScan);
                    break;

                case IRunningScan _:
                    serializable.State = nameof(IRunningScan);
                    break;

                case IFinishedScan x:
                    serializable.State = nameof(IFinishedScan);
                    serializable.FinishedScanResult = x.Result;
                    break;

                case ICanceledScan x:
                    serializable.State = nameof(ICanceledScan);
                    serializable.FinishedScanResult = x.Result;
                    break;

                case IFailedScan _:
                    serializable.State = nameof(IFailedScan);
                    break;

                default:
                    return null;
            }

            return serializable;
        }
    }
}
