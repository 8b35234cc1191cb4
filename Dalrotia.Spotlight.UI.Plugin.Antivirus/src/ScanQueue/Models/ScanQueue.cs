/*
 * Keeps a client-side list of scan sessions from the scan queue service, turning each serialized
 * queue item into a state object picked by its State string. The list is fetched on first read of
 * ScanSessionsSnapshot and rebuilt each time the client raises QueueChanged; Changed then emits so
 * subscribers can read the new list. State objects that implement IDisposable are tracked together
 * and disposed on each rebuild and on Dispose. GetScanSessionById asks the service directly and
 * neither reads nor updates the cached list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Communication;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.Models.States;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ScanQueue.Models
{
    [ExportEx(typeof(IScanQueue), ifAlreadyExported: IfAlreadyExported.AppendNotKeyed)]
    internal sealed class ScanQueue : IScanQueue
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<ScanQueue>(Component.ScanMgmt);
        private readonly IScanQueueServiceClient _client;
        /// <summary>
        /// Null until the first read of ScanSessionsSnapshot; each rebuild replaces the whole array
        /// rather than editing it.
        /// </summary>
        private IScanSessionState[] _scanSessions;
        /// <summary>
        /// Also serves as the lock object for every change to the tracked disposables.
        /// </summary>
        private readonly CompositeDisposable _disposables = new CompositeDisposable();
        private readonly Subject<Unit> _changesFeed = new Subject<Unit>();

        public ScanQueue(IScanQueueServiceClient client)
        {
            _client = client;
            _client.QueueChanged += OnQueueChanged;
        }

        /// <summary>
        /// If the first fetch fails, the empty array it returns is cached and stays until the next
        /// QueueChanged.
        /// </summary>
        public IReadOnlyCollection<IScanSessionState> ScanSessionsSnapshot => _scanSessions ?? (_scanSessions = GetScanSessions());
        public IObservable<Unit> Changed => _changesFeed;

        public IScanSessionState GetScanSessionById(string id)
        {
            var response = _client.GetQueueItem(new GetQueueItemRequest { SessionId = id });
            if (response.Response != EResponse.Success)
            {
                _logger.Information("Could not get scan session state.");
                return null;
            }

            return response.Item == null ? null : FromSerializable(response.Item);
        }

        public string QueueScan(AntivirusScanArgs scanArgs) {
            throw new NotSupportedException();
         
        }

        public void Dispose()
        {
            _client.QueueChanged -= OnQueueChanged;
            lock (_disposables)
            {
                _disposables.Dispose();
            }
        }

        private IScanSessionState[] GetScanSessions()
        {

            lock (_disposables)
            {
                // Clear disposes the previous sessions before the new fetch, so they are gone even
                // when the fetch then fails and an empty list is returned.
                _disposables.Clear();
            }

            var response = _client.GetQueue();

            if (response.Response != EResponse.Success)
            {
                _logger.Information("Could not get the scan queue state");
                return Array.Empty<IScanSessionState>();
            }

            // One item with an unknown State throws here and aborts the whole rebuild.
            var scans = response.Items.Select(x => FromSerializable(x)).ToArray();

            lock (_disposables)
            {
                scans.OfType<IDisposable>().ForEach(d => _disposables.Add(d));
            }

            return scans;
        }

        private IScanSessionState FromSerializable(QueueItem item)
        {
            // The State string is matched against interface names, so an item whose State is
            // "IRunningScan" becomes a RunningScan.
            switch (item.State)
            {
                case nameof(IQueuedScan):
                    return new QueuedScan(item, _client);
                case nameof(IRunningScan):
                    return new RunningScan(item, _client);
                case nameof(IFinishedScan):
                    // A finished scan has no actions to send, so it gets no client.
                    return new FinishedScan(item);
                case nameof(ICanceledScan):
                    return new CanceledScan(item, _client);
                case nameof(IFailedScan):
                    return new FailedScan(item, _client);
                default:
                    throw new InvalidOperationException("Unknow scan state");
            }
        }

        private void OnQueueChanged(object sender, DefaultArgs e)
        {
            // The list is replaced before the notification so that handlers reading the snapshot
            // see the new data.
            _scanSessions = GetScanSessions();
            _changesFeed.OnNext(Unit.Default);
        }
    }
}
