/*
 * Exposes one feature's trade compliance status as a reactive property. The starting value comes
 * from a synchronous status query to the service client. Later values come from the client's
 * StatusChanged event, filtered to the same feature name.
 */
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance;
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance.Ipc;
using Dalrotia.Spotlight.Core.Reactive;
using DryIocAttributes;
using System;
using System.Reactive.Linq;

namespace Dalrotia.Spotlight.UI.Common.TradeCompliance
{
    [ExportEx(typeof(IFeatureTradeComplianceStatusProvider))]
    public class FeatureTradeComplianceStatusProvider : IFeatureTradeComplianceStatusProvider
    {
        private readonly IFeatureTradeComplianceServiceClient _client;

        public FeatureTradeComplianceStatusProvider(IFeatureTradeComplianceServiceClient client)
        {
            _client = client;
        }

        public IReactiveProperty<TradeComplianceStatus> GetStatus(string featureName)
        {
            // FetchStatus runs here, while the property is being built, so its blocking query
            // finishes before the property exists. Each call makes its own event subscription.
            // Events for other features are dropped by the Where filter.
            return Observable
                .FromEventPattern<FeatureStatusChangedArgs>(_client, nameof(_client.StatusChanged))
                .Where(e => e.EventArgs.FeatureName == featureName)
                .Select(e => e.EventArgs.Status)
                .ToProperty(FetchStatus(featureName));
        }

        private TradeComplianceStatus FetchStatus(string featureName)
        {
            var result = _client.GetStatus(new GetFeatureStatusArgs { FeatureName = featureName });
            // A failed query gives NotSet instead of throwing. The property then shows NotSet
            // until a matching StatusChanged event arrives.
            var status = result.IsSuccess() ? result.Status : TradeComplianceStatus.NotSet;

            return status;
        }
    }
}
