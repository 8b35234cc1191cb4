/*
 * Base for verifiers: a subclass supplies its status property, and the base reports an Embargo
 * value to analytics once per verifier name. It records the report in report storage, so later
 * Embargo values are not reported again until that record is cleared.
 */
using System;
using System.Reactive.Linq;

using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance;
using Dalrotia.Spotlight.Core.Reactive;

namespace Dalrotia.Spotlight.Service.Core.Services.TradeCompliance
{
    public abstract class TradeComplianceVerifierBase : ITradeComplianceVerifier
    {
        private readonly IDisposable _reportingSubscription;
        private readonly ITradeComplianceTracker _tracker;
        private readonly ITradeComplianceReportStorage _reportStorage;

        protected TradeComplianceVerifierBase(ITradeComplianceTracker tracker, ITradeComplianceReportStorage reportStorage, IReactiveProperty<TradeComplianceStatus> status)
        {
            _tracker = tracker;
            _reportStorage = reportStorage;

            Status = status;

            // The storage check runs on every emission, so an Embargo that arrives after a profile
            // change has cleared the record is reported again.
            _reportingSubscription = Status
                                     .Where(s => s == TradeComplianceStatus.Embargo && !reportStorage.WasReported(Name))
                                     .Subscribe(_ => ReportNotCompliant());
        }

        public IReactiveProperty<TradeComplianceStatus> Status { get; }

        /// <summary>
        /// The runtime class name serves as both the analytics section and the report-storage key.
        /// </summary>
        private string Name => GetType().Name;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _reportingSubscription.Dispose();
                Status.Dispose();
            }
        }

        private void ReportNotCompliant()
        {
            _tracker.TrackNotCompliant(Name);
            _reportStorage.SetReported(Name);
        }
    }
}
