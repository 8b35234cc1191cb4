/*
 * Holds scan sessions in an ordered list and starts the first queued scan when no scan is running
 * and no antivirus update is running or finished less than a second ago. Each change to the list
 * is made under _lock and then goes through QueueChanged, which tries to start the next scan and
 * then signals Changed subscribers. When the updater stops updating, a one-shot timer calls
 * PickNext a second later, so a scan held back by the update still starts. The snapshot and the id
 * lookup first drop sessions queued 24 hours or more ago.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.ScanQueue.States;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Interface.Timer;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Core.Foundation;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Updater;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.ScanQueue
{
    [ExportEx(typeof(IScanQueue))]
    [TransientReuse]
    internal sealed class ScanQueue : IInternalScanQueue, IScanQueue, IDisposable
    {
        private readonly ILogger _logger = LoggerFactory.GetLogger<ScanQueue>();

        private readonly List<IScanSessionState> _scanSessions;
        private readonly IStateFactory _scanStateFactory;
        private readonly IClock _clock;
        /// <summary>
        /// Quiet period after an update ends; both the timer delay and IsUpdateInProgress use it.
        /// </summary>
        private readonly TimeSpan _updateFinishedDelay = TimeSpan.FromSeconds(1);
        private readonly IAntivirusUpdater _antivirusUpdater;
        private readonly IOneShotTimer _updateTimer;

        /// <summary>
        /// Emits a data-free signal once per change, after the start attempt in QueueChanged.
        /// </summary>
        private readonly System.Reactive.Subjects.Subject<Unit> _changesFeed =
            new System.Reactive.Subjects.Subject<Unit>();

        private readonly object _lock = new object();
        /// <summary>
        /// MinValue makes the quiet-period test pass before any update has finished, so scans are
        /// not held back at startup.
        /// </summary>
        private DateTime _lastUpdateFinishedTimestamp = DateTime.MinValue;

        public ScanQueue(
            IStateFactory scanStateFactory,
            IClock clock,
            IAntivirusUpdater antivirusUpdater)
            : this(scanStateFactory,
                clock,
                new List<IScanSessionState>(10),
                antivirusUpdater,
                new OneShotTimer())
        {
        }

        internal ScanQueue(
            IStateFactory scanStateFactory,
            IClock clock,
            List<IScanSessionState> initialState,
            IAntivirusUpdater antivirusUpdater,
            IOneShotTimer updateTimer)
        {
            _clock = clock;
            _scanSessions = initialState;
            _scanStateFactory = scanStateFactory;
            // The factory is given this queue before anything else is set up.
            _scanStateFactory.AttachToQueue(this);

            _antivirusUpdater = antivirusUpdater;
            _updateTimer = updateTimer;
            _updateTimer.Elapsed += OnUpdateTimerElapsed;

            // Each time the updater reports it is no longer updating, the finish time is recorded
            // and the timer restarted. For example, an update ending at 10:00:00 blocks PickNext
            // until 10:00:01, when the timer fires and calls it again.
            _antivirusUpdater.StatusChanged += (sender, args) =>
            {
                if (!_antivirusUpdater.IsUpdating)
                {
                    _lastUpdateFinishedTimestamp = _clock.UtcNow;
                    // A running timer is restarted so the delay counts from this latest finish.
                    if (_updateTimer.IsRunning)
                    {
                        _updateTimer.Stop();
                    }

                    _updateTimer.Start(_updateFinishedDelay);
                }
            };
        }

        private void OnUpdateTimerElapsed(object sender, EventArgs e)
        {
            PickNext();
        }

        public IReadOnlyCollection<IScanSessionState> ScanSessionsSnapshot
        {
            get
            {
                // CleanUp takes the lock itself; the returned copy can be enumerated without
                // holding the lock.
                CleanUp();
                lock (_lock)
                {
                    return _scanSessions.ToList();
                }
            }
        }

        public IObservable<Unit> Changed => _changesFeed;

        public IScanSessionState GetScanSessionById(string id)
        {
            CleanUp();
            lock (_lock)
            {
                // Returns null when no session has the id, and throws if more than one does.
                return _scanSessions.SingleOrDefault(x => x.Id == id);
            }
        }

        public string QueueScan(AntivirusScanArgs args)
        {
            // The state is created outside the lock; only the list insert is guarded.
            var s = _scanStateFactory.Queued(args);
            _logger.Information("Queued scan. Id: {Id}", s.Id);
            lock (_lock)
            {
                _scanSessions.Add(s);
            }

            // If nothing is running, this may start the new scan at once.
            QueueChanged();
            return s.Id;
        }

        public void Replace(IScanSessionState toBeReplaced, IScanSessionState with)
        {
            // A replacement must keep the session id, so lookups by id keep working after a state
            // change.
            if (toBeReplaced.Id != with.Id)
            {
                throw new InvalidOperationException(
                    "Can't replace scan session state with scan session state with different id");
            }

            lock (_lock)
            {
                // If the old state is not in the list, the list stays unchanged, but the old state
                // is still disposed and a change is still signalled.
                var index = _scanSessions.IndexOf(toBeReplaced);
                if (index != -1)
                {
                    _scanSessions[index] = with;
                }
            }

            _logger.Information("Replaced {Replaced} with {With}", toBeReplaced.GetType().Name, with.GetType().Name);
            (toBeReplaced as IDisposable)?.Dispose();

            QueueChanged();
        }

        /// <summary>
        /// Moves the given scan to just before the first queued scan, so running sessions stay
        /// ahead of it. For example, [Running A, Queued B, Queued C] with RunNext(C): C is removed,
        /// B is at index 1, and C is inserted there, giving [A, C, B]. The list is unchanged when
        /// no scan is queued or the given scan is already the first queued. A scan not yet in the
        /// list is inserted anyway, because Remove simply returns false.
        /// </summary>
        public void RunNext(IQueuedScan toRunNext)
        {
            lock (_lock)
            {
                var list = _scanSessions;
                var firstQueued = list.FirstOrDefault(x => x is IQueuedScan);

                if (firstQueued != null && !ReferenceEquals(firstQueued, toRunNext))
                {
                    list.Remove(toRunNext);

                    var firstQueuedIndex = list.IndexOf(firstQueued);
                    list.Insert(firstQueuedIndex, toRunNext);
                }
            }

            QueueChanged();
        }

        public void Remove(IScanSessionState scan)
        {
            // Only non-running sessions may be removed; removing one that is not in the list
            // changes nothing but still signals a change.
            if (scan is IRunningScan)
            {
                throw new InvalidOperationException("Can't remove running scan");
            }

            lock (_lock)
            {
                _scanSessions.Remove(scan);
            }

            QueueChanged();
        }

        public void Add(IQueuedScan queuedScan)
        {
            lock (_lock)
            {
                _scanSessions.Add(queuedScan);
            }

            QueueChanged();
        }

        public void Dispose()
        {
            IDisposable[] disposables;

            lock (_lock)
            {
                // The disposables are copied under the lock and disposed outside it.
                disposables = _scanSessions.OfType<IDisposable>().ToArray();
            }

            disposables.ForEach(d =>
            {
                d.Dispose();
            });

            // The handler is detached before the timer is disposed.
            _updateTimer.Elapsed -= OnUpdateTimerElapsed;
            _updateTimer.Dispose();
        }

        private void PickNext()
        {
            // During an update or its quiet period nothing starts; the timer set by the status
            // handler retries later.
            if (IsUpdateInProgress())
            {
                return;
            }

            IQueuedScan queuedScan = null;
            lock (_lock)
            {
                // At most one scan runs at a time; the candidate is the first queued scan in list
                // order.
                if (!_scanSessions.OfType<IRunningScan>().Any())
                {
                    queuedScan = _scanSessions.OfType<IQueuedScan>().FirstOrDefault();
                }
            }

            if (queuedScan != null)
            {
                _logger.Information("Found scan to start. Id: {Id}", queuedScan.Id);
                // Start is called after the lock has been released.
                queuedScan.Start();
            }
        }

        private void CleanUp()
        {
            lock (_lock)
            {
                // Any session, including a running one, goes once 24 hours have passed since it
                // was queued. For example, a scan queued at 09:00 is removed at 09:00 the next
                // day.
                _scanSessions.RemoveAll(x => _clock.UtcNow - x.QueuedTimestamp >= TimeSpan.FromHours(24));
            }
        }

        private void QueueChanged()
        {
            // The start attempt comes before the notification, so subscribers are signalled after
            // the queue has tried to start a scan.
            PickNext();
            _changesFeed.OnNext(Unit.Default);
        }

        /// <summary>
        /// For example, with the last finish at 10:00:00, a check at 10:00:00.5 returns true and
        /// one at 10:00:01 returns false.
        /// </summary>
        private bool IsUpdateInProgress() =>
            _antivirusUpdater.IsUpdating || _clock.UtcNow < _lastUpdateFinishedTimestamp.Add(_updateFinishedDelay);
    }
}
