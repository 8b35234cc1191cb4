/*
 * Keeps a live registry of trade compliance verifiers tagged with feature names and exposes a
 * reactive status for each feature. Verifiers are added through the registry interface. GetStatus
 * builds a filtered stream over the cache that recombines whenever a matching verifier is added or
 * any matching verifier's status changes, and reduces those statuses with the injected aggregation
 * strategy. Dispose releases the cache.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Interface.Services.TradeCompliance;
using Dalrotia.Spotlight.Core.Reactive;
using Dalrotia.Spotlight.Core.Reactive.DynamicDataEx;
using DryIocAttributes;
using DynamicData;

namespace Dalrotia.Spotlight.Service.Core.Services.TradeCompliance
{
    [ExportEx(typeof(IFeatureTradeComplianceStatusProvider))]
    [ExportEx(typeof(IFeatureTradeComplianceVerifierRegistry))]
    internal sealed class FeatureTradeComplianceStatusProvider : IFeatureTradeComplianceVerifierRegistry, IFeatureTradeComplianceStatusProvider, IDisposable
    {
        private readonly IStatusAggregationStrategy _overallStatusStrategy;

        /// <summary>
        /// The key is the wrapper's own hash code, which is per instance because FeatureVerifier
        /// does not override GetHashCode. So each AddVerifier call adds a new entry, even when the
        /// feature and verifier repeat.
        /// </summary>
        private readonly SourceCache<FeatureVerifier, int> _featureVerifiers = new SourceCache<FeatureVerifier, int>(fv => fv.GetHashCode());


        public FeatureTradeComplianceStatusProvider(IStatusAggregationStrategy overallStatusStrategy)
        {
            _overallStatusStrategy = overallStatusStrategy;
        }


        public void AddVerifier(string featureName, ITradeComplianceVerifier verifier)
        {
            _featureVerifiers.AddOrUpdate(new FeatureVerifier(featureName, verifier));
        }


        public void Dispose()
        {
            _featureVerifiers.Dispose();
        }


        public Dalrotia.Spotlight.Core.Reactive.IReactiveProperty<TradeComplianceStatus> GetStatus(string featureName)
        {
            // Feature names are matched ordinally, so a name differing only in case matches
            // nothing. The property reads Unknown until the combined stream produces a value.
            return _featureVerifiers
                .Connect(kv => kv.FeatureName.Equals(featureName, StringComparison.Ordinal))
                .CombineLatestMany(kv => kv.Verifier.Status)
                .Select(_overallStatusStrategy.GetOverallStatus)
                .ToProperty(TradeComplianceStatus.Unknown);
        }


        private sealed class FeatureVerifier
        {
            public FeatureVerifier(string feature, ITradeComplianceVerifier verifier)
            {
                // Registration rejects a null or empty feature name and a null verifier.
                FeatureName = Guard.NotNullOrEmpty(feature, nameof(feature));
                Verifier = Guard.NotNull(verifier, nameof(verifier));
            }


            public string FeatureName { get; }

            public ITradeComplianceVerifier Verifier { get; }
        }
    }
}
