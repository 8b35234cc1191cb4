/*
 * Combines the status of every registered verifier into one overall trade-compliance status and
 * acts on an embargo. The overall status is recomputed whenever a verifier's status changes,
 * written to status storage, and exposed as a property that starts from the last stored value. On
 * start and on every session change, CheckExit runs. If the embargo has been marked as announced,
 * it stops the service. Otherwise, when the overall status is Embargo, it raises the
 * embargo-activation feed for clients, and their confirmation through ConfirmEmbargo makes the
 * next check stop the service.
 */
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.ServiceProcess;
using System.Threading.Tasks;
using System.Threading;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Interface.Management;
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Core.Reactive;
using Dalrotia.Spotlight.Core.Reactive.DynamicDataEx;
using Dalrotia.Spotlight.Service.Licensing.Profile;
using DynamicData;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Core.Services.TradeCompliance
{
    [ExportEx(typeof(IManagedService)), ExportEx(typeof(ITradeComplianceService)), ExportEx(typeof(ITradeComplianceStatusProvider))]
    internal sealed class TradeComplianceService : ITradeComplianceService, IAsyncStartable, IDisposable
    {
        private readonly ITaskRunner _taskRunner;
        private readonly IServicesBackend _services;
        private readonly IEmbargoAnnouncementStorage _announcementStorage;

        /// <summary>
        /// Verifiers are keyed by their runtime type, so two injected instances of the same class
        /// end up as one entry.
        /// </summary>
        private readonly SourceCache<ITradeComplianceVerifier, Type> _verifiers = new SourceCache<ITradeComplianceVerifier, Type>(x => x.GetType());
        private readonly Subject<Unit> _embargoActivationFeed = new Subject<Unit>();
        private readonly IDisposable _profileUpdateSubscription;
        private readonly ILogger _logger = LoggerFactory.GetLogger<TradeComplianceService>();

        public TradeComplianceService(ITaskRunner taskRunner,
                                      IServicesBackend services,
                                      IEmbargoAnnouncementStorage announcementStorage,
                                      ITradeComplianceReportStorage reportStorage,
                                      ITradeComplianceStatusStorage statusStorage,
                                      IProfileProvider profileProvider,
                                      IEnumerable<ITradeComplianceVerifier> verifiers,
                                      IStatusAggregationStrategy overallStatusStrategy)
        {
            _taskRunner = taskRunner;
            _services = services;
            _announcementStorage = announcementStorage;

            _verifiers.AddOrUpdate(verifiers);

            // CombineLatestMany re-emits whenever any verifier's status changes, the strategy
            // reduces the set to one value, and Do writes each result to storage before the
            // property receives it.
            Status = _verifiers.Connect()
                               .CombineLatestMany(v => v.Status)
                               .Select(overallStatusStrategy.GetOverallStatus)
                               .Do(statusStorage.SetStatus)
                               .ToProperty(statusStorage.GetStatus());

            // A new profile clears the record of which verifiers already reported an embargo, so
            // each verifier reports again on its next Embargo value under that profile.
            _profileUpdateSubscription = profileProvider.Profile.Subscribe(_ =>
            {
                reportStorage.Clear();
            });
        }

        public double Priority => 100;

        public IObservable<Unit> EmbargoActivationFeed => _embargoActivationFeed;
        public IReactiveProperty<TradeComplianceStatus> Status { get; }

        public void ConfirmEmbargo()
        {
            _announcementStorage.MarkAsAnnounced();
        }

        public Task StartAsync(CancellationToken cancellationToken)
        {
            // The first exit check runs on a thread-pool thread, so StartAsync returns a task
            // instead of doing the storage reads and a possible service stop inline.
            return _taskRunner.RunOnThreadPoolThread(CheckExit, cancellationToken);
        }

        public void HandleSessionChange(SessionChangeReason reason, uint sessionId)
        {
            CheckExit();
        }

        public void Dispose()
        {
            Status.Dispose();
            _verifiers.Dispose();
            _embargoActivationFeed.Dispose();
            _profileUpdateSubscription.Dispose();
        }

        private void CheckExit()
        {
            if (!_announcementStorage.IsEmbargoAnnounced())
            {
                NotifyIfEmbargo();
                return;
            }

            // If stopping the service through the backend throws, the process exits with code 1
            // instead.
            try
            {
                _logger.Error("Not trade-compliant - shutting down");
                _services.StopService(ProductDefinitions.ServiceName);
            }
            catch
            {
                Environment.Exit(1);
            }
        }

        private void NotifyIfEmbargo()
        {
            if(Status.Value == TradeComplianceStatus.Embargo)
            {
                _embargoActivationFeed.OnNext(Unit.Default);
            }
        }
    }
}
