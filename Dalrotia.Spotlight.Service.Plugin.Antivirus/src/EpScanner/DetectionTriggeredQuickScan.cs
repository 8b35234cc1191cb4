/*
 * Starts a quick scan when the real-time protection API raises QuickScanNeeded, unless one is
 * already under way. Start caches the on-demand scan queue and subscribes to the event only if the
 * protection SDK is installed. Each event is checked in this order: the feature flag, then the
 * queue snapshot. A running quick scan is left alone, and a queued one is moved to run next.
 * Otherwise the prescheduled quick scan task is triggered, and a one-shot subscription to queue
 * changes promotes the scan once the task enqueues it.
 */
using DryIocAttributes;
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Dalrotia.Spotlight.Common.Interface;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Interface.Services.Antivirus;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;
using Dalrotia.Spotlight.Service.Plugin.Antivirus.ScanQueue;
using IScheduler = Dalrotia.Spotlight.Service.Core.Scheduler.IScheduler;
using Serilog;
using Dalrotia.Spotlight.Service.Core.Features;
using Dalrotia.Spotlight.Common.Utils.Features;
using AvScheduledScanProfileArgument = Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scheduler.AvScheduledScanProfileArgument;
using IQueuedScan = Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models.IQueuedScan;
using IRunningScan = Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models.IRunningScan;
using IScanQueue = Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scan.Models.IScanQueue;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EpScanner
{
    [ExportEx(typeof(IManagedService))]
    internal sealed class DetectionTriggeredQuickScan : IStartable
    {
        /// <summary>
        /// Used both as the scheduler task name and inside the executor argument string, so a task
        /// matches only if both fields agree with it.
        /// </summary>
        private const string QuickScanTaskName = "Quick scan";
        private readonly ILogger _logger = LoggerFactory.GetLogger<DetectionTriggeredQuickScan>(Component.Antivirus);
        private readonly IEndpointProtectionInfo _endpointProtectionInfo;
        private readonly Lazy<IRealTimeProtectionApi> _realTimeProtectionApi;
        private readonly Lazy<IScanQueueFactory> _scanQueueFactory;
        private readonly Lazy<IScheduler> _scheduler;
        private readonly Lazy<IProductFeatureSet> _productFeatureSet;
        /// <summary>
        /// Stays null unless Start found the SDK installed; the handlers that read it are only
        /// subscribed in that same case.
        /// </summary>
        private IScanQueue _scanQueue;
        /// <summary>
        /// Holds the one-shot queue-change subscription created by RunQuickScan;
        /// MakeQuickScanRunNext disposes it on the first change it receives.
        /// </summary>
        private IDisposable _makeQuickScanRunNext;

        public DetectionTriggeredQuickScan(IEndpointProtectionInfo endpointProtectionInfo,
                                           Lazy<IRealTimeProtectionApi> realTimeProtectionApi,
                                           Lazy<IScanQueueFactory> scanQueueFactory,
                                           Lazy<IScheduler> scheduler,
                                           Lazy<IProductFeatureSet> productFeatureSet)
        {
            _endpointProtectionInfo = endpointProtectionInfo;
            _realTimeProtectionApi = realTimeProtectionApi;
            _scanQueueFactory = scanQueueFactory;
            _scheduler = scheduler;
            _productFeatureSet = productFeatureSet;
        }

        public void Start()
        {
            // Without the SDK neither the queue nor the event is wired up, so detections never
            // trigger a scan.
            if (_endpointProtectionInfo.IsProtectionSdkInstalled)
            {
                _scanQueue = _scanQueueFactory.Value.OnDemandScanQueue;
                _realTimeProtectionApi.Value.QuickScanNeeded += OnQuickScanNeeded;
            }
        }

        private void OnQuickScanNeeded(object sender, EventArgs e)
        {
            _logger.Information("Quick scan requested after detection.");

            //Checking the license here is just an optimization because it'd be checked anyway in RunTask().
            if (!_productFeatureSet.Value
                .Contains("AvDetectionQuickScanEnabled").GetValueOrDefault())
            {
                _logger.Information("Quick scan requested after detection skipped. Feature disabled.");
                return;
            }

            // Any running session whose profiles include Quick counts, even if it was started for
            // another reason, so no second quick scan is started.
            if (RunningQuickScan().HasValue())
            {
                _logger.Information("Quick scan already in progress.");
                return;
            }

            // A queued quick scan is only reordered rather than duplicated; a new one is started
            // only when the snapshot holds neither a running nor a queued quick scan.
            QueuedQuickScan().Match(
                some =>
                {
                    _logger.Information("Quick scan already queued. Moving quick scan to run next.");
                    some.RunNext();
                },
                () =>
                {
                    RunQuickScan();
                });
        }

        /// <summary>
        /// Returns the first running session in the current snapshot whose profiles contain Quick,
        /// or None if the snapshot has none.
        /// </summary>
        private Maybe<IRunningScan> RunningQuickScan()
        {
            return _scanQueue.ScanSessionsSnapshot.OfType<IRunningScan>()
                .Where(x => x.Args.Profiles.Contains(AvScanProfile.Quick))
                .FirstOrNone();
        }

        /// <summary>
        /// Same search as RunningQuickScan but over queued sessions; the result is what
        /// OnQuickScanNeeded promotes.
        /// </summary>
        private Maybe<IQueuedScan> QueuedQuickScan()
        {
            return _scanQueue.ScanSessionsSnapshot.OfType<IQueuedScan>()
                .Where(x => x.Args.Profiles.Contains(AvScanProfile.Quick))
                .FirstOrNone();
        }

        private void RunQuickScan()
        {
            // The subscription is made before the task is triggered, so the queue change caused by
            // the task enqueuing its scan cannot be missed.
            _makeQuickScanRunNext = _scanQueue.Changed.Subscribe(MakeQuickScanRunNext);

            // The expected argument string is built from the Quick profile and task name and
            // compared to the stored task arguments as an exact string match.
            var executorArgs = new AvScheduledScanProfileArgument(AvScanProfile.Quick, QuickScanTaskName).ToString();
            _scheduler.Value.Tasks.FirstOrNone(
                    x => x.Name == QuickScanTaskName && x.ExecutorArguments == executorArgs)
                .Match(some =>
                    {
                        _scheduler.Value.RunTaskNow(some.TaskId, false);
                    },
                    () =>
                    {
                        // The queue-change subscription made above stays active in this case and
                        // fires on whatever the next queue change is.
                        _logger.Warning("Could not find prescheduled Quick scan task.");
                    });
        }

        private void MakeQuickScanRunNext(Unit u)
        {
            // Disposed first so the handler acts on only one change; if no queued quick scan
            // exists at that moment, FirstOrDefault yields null and nothing is promoted.
            _makeQuickScanRunNext.Dispose();
            _scanQueue.ScanSessionsSnapshot.OfType<IQueuedScan>()
                .Where(x => x.Args.Profiles.Contains(AvScanProfile.Quick))
                .FirstOrDefault()?.RunNext();
        }
    }
}
