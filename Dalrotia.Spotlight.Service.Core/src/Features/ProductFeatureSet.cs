/*
 * Extends the read-only feature set with methods that store or remove a per-feature boolean in the
 * Features section of the global settings. The same settings instance is handed to the base
 * constructor and kept here for writing.
 */
using System.Collections.Generic;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Utils.Features;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;

namespace Dalrotia.Spotlight.Service.Core.Features
{
    [ExportEx(typeof(IProductFeatureSet))]
    internal class ProductFeatureSet : ReadOnlyProductFeatureSet, IProductFeatureSet
    {
        private readonly IGlobalSettings _settings;

        public ProductFeatureSet(IEnumerable<IFeatureDefinitionProvider> featureProviders, IGlobalSettings settings)
            : base(featureProviders, settings)
        {
            _settings = settings;
        }

        public void Enable(string featureName)
        {
            // Stores an explicit true under the feature's name, replacing any earlier value.
            _settings.Write(SettingsSections.Features, featureName, true);
        }

        public void Disable(string featureName)
        {
            _settings.Write(SettingsSections.Features, featureName, false);
        }

        public void Reset(string featureName)
        {
            // Removes the entry instead of writing a value, so neither true nor false remains
            // stored for the feature.
            _settings.Delete(SettingsSections.Features, featureName);
        }
    }
}
