/*
 * Serves per-feature trade-compliance status to IPC clients and pushes later changes to them. The
 * first query for a feature name asks the status provider for a reactive status. It subscribes so
 * that every new value goes to clients as a StatusChanged event carrying that feature name, and it
 * caches the pair in a concurrent dictionary. Later queries for the same name reuse the cached
 * tracker and read its current value. Dispose tears down every cached tracker and its
 * subscription.
 */
using System;
using System.Collections.Concurrent;
using System.Reactive.Disposables;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Communication.Host;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance;
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance.Ipc;
using Dalrotia.Spotlight.Core.Reactive;

namespace Dalrotia.Spotlight.Service.Core.Services.TradeCompliance.Ipc
{
    [ExportEx(typeof(IFeatureTradeComplianceServiceHost))]
    public sealed class FeatureTradeComplianceServiceHost : HostBaseService, IFeatureTradeComplianceServiceHost
    {
        private readonly IFeatureTradeComplianceStatusProvider _tradeComplianceStatusProvider;

        protected override Type ClientServiceType { get; } = typeof(IFeatureTradeComplianceServiceClient);

        public FeatureTradeComplianceServiceHost(IHostCommunicationService communicationService,
                                                 IFeatureTradeComplianceStatusProvider tradeComplianceStatusProvider)
            : base(communicationService)
        {
            _tradeComplianceStatusProvider = tradeComplianceStatusProvider;
        }

        public event EventHandler<FeatureStatusChangedArgs> StatusChanged;

        /// <summary>
        /// Keyed by feature name; each entry pairs the provider's status property with the
        /// subscription that forwards its changes, so Dispose can end both together.
        /// </summary>
        private readonly ConcurrentDictionary<string, (IReactiveProperty<TradeComplianceStatus> Tracker, IDisposable Subscription)> _properties = new ConcurrentDictionary<string, (IReactiveProperty<TradeComplianceStatus>, IDisposable)>();

        public GetFeatureStatusResponse GetStatus(GetFeatureStatusArgs args)
        {
            // GetOrAdd calls the factory only when the name has no entry yet, so repeated queries
            // for a known feature do not subscribe again.
            var tracker = _properties.GetOrAdd(args.FeatureName, _ =>
            {
                var track = _tradeComplianceStatusProvider.GetStatus(args.FeatureName);
                var subscription = track.Subscribe(newStatus =>
                {
                    SendEvent(nameof(StatusChanged), new FeatureStatusChangedArgs
                    {
                        FeatureName = args.FeatureName,
                        Status = newStatus
                    });
                });
                
                return (track, subscription);
            }).Tracker;

            // Status is the tracker's value at the moment of the query; changes after that reach
            // the client only through StatusChanged events.
            return new GetFeatureStatusResponse
            {
                Response = EResponse.Ok,
                Status = tracker.Value
            };
        }

        public void Dispose()
        {
            foreach (var (track, subscription) in _properties.Values)
            {
                track.Dispose();
                subscription.Dispose();
            }
        }
    }
}
