/*
 * Answers which product features are on by combining feature definitions from all providers with
 * values in the Features settings section. Definitions are gathered into a dictionary keyed by
 * name on first use. A feature's setting falls back to its definition's default. Features marked
 * as included in IntegratedAll are also on when that setting is on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Utils.Settings;

namespace Dalrotia.Spotlight.Common.Utils.Features
{
    [Export(typeof(IReadOnlyProductFeatureSet))]
    public class ReadOnlyProductFeatureSet : IReadOnlyProductFeatureSet
    {
        private readonly IReadOnlyGlobalSettings _settings;
        private readonly Lazy<IReadOnlyDictionary<string, FeatureDefinition>> _definitions;

        public ReadOnlyProductFeatureSet(
            IEnumerable<IFeatureDefinitionProvider> featureProviders,
            IReadOnlyGlobalSettings settings)
        {
            _settings = settings;
            // ToDictionary throws if two providers define the same feature name, which makes the
            // first access fail.
            _definitions = new Lazy<IReadOnlyDictionary<string, FeatureDefinition>>(() =>
                featureProviders.SelectMany(provider => provider.GetFeatures()).ToDictionary(feature => feature.FeatureName)
            );
        }

        protected IReadOnlyDictionary<string, FeatureDefinition> Definitions => _definitions.Value; 

        public bool? Contains(string featureName)
        {
            // Null marks a name with no definition, which is distinct from a defined feature that
            // is off.
            if (!Definitions.TryGetValue(featureName, out var definition))
            {
                return null;
            }

            var result = _settings.Read(SettingsSections.Features, featureName, definition.DefaultValue);

            // Example: feature X defaults to false and has no setting, but IntegratedAll is set to
            // true, so Contains("X") returns true.
            if (!result && definition.IsIncludedInIntegratedAll)
            {
                Definitions.TryGetValue("IntegratedAll", out var integratedFeature);
                result = _settings.Read(SettingsSections.Features, "IntegratedAll", integratedFeature?.DefaultValue ?? false);
            }

            return result;
        }

        public IEnumerator<string> GetEnumerator()
        {
            // Also yields setting names whose value parses as true, even without a definition;
            // Distinct drops names that are found both ways.
            return Definitions
                .Keys
                .Where(key => Contains(key).GetValueOrDefault())
                .Concat(GetEnabledFeaturesFromSettings())
                .Distinct()
                .GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        private IEnumerable<string> GetEnabledFeaturesFromSettings()
        {
            return _settings.ReadAll(SettingsSections.Features)
                .Select(setting => bool.TryParse(setting.Value, out var enabled) && enabled ? setting.Name : null)
                .NonEmpty();
        }
    }
}
