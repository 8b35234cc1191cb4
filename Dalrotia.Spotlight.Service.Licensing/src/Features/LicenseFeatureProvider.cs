/*
 * Answers feature queries from a lazily collected, cached feature set, unless a "LicenseFeatures"
 * debug override supplies one. The set is collected under a lock on the first query and collected
 * again each time the license provider reports a license change. Updated is raised only when that
 * changes the set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Dalrotia.Spotlight.Common.Utils.Development;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Licensing.Features
{
    [ExportEx(typeof(ILicenseFeatureProvider))]
    internal class LicenseFeatureProvider : ILicenseFeatureProvider
    {
        private readonly ILicenseFeatureCollector _licenseFeatureCollector;
        private readonly IDebugOverrides _debugOverrides;
        private readonly object _locker = new object();

        /// <summary>
        /// Null until the first collection; afterwards it is never null, since CollectFeatures maps
        /// a null result to an empty set.
        /// </summary>
        private ISet<LicenseFeature> _features;

        public LicenseFeatureProvider(
            ILicenseProvider licenseProvider,
            ILicenseFeatureCollector licenseFeatureCollector,
            IDebugOverrides debugOverrides)
        {
            _licenseFeatureCollector = licenseFeatureCollector;
            _debugOverrides = debugOverrides;
            licenseProvider.LicenseChanged += OnLicenseChanged;
        }

        public bool HasFeature(LicenseFeature feature)
        {
            return GetOrCollectFeatures().Contains(feature);
        }

        public ISet<LicenseFeature> GetAllFeatures()
        {
            return GetOrCollectFeatures().ToHashSet();
        }

        private ISet<LicenseFeature> GetOrCollectFeatures()
        {
            // When an override set is present, it is returned without touching the cache.
            // Otherwise the cached set, if already collected, is returned without taking the lock.
            var debugFeatures = _debugOverrides.Get<LicenseFeature[]>("LicenseFeatures")
                .Match(feature => feature.ToHashSet(), () => _features);

            if (debugFeatures != null) return debugFeatures;

            lock (_locker)
            {
                // Checked again under the lock so that two concurrent first callers collect only
                // once.
                if (_features != null) return _features;

                _features = CollectFeatures();
                return _features;
            }
        }

        private void OnLicenseChanged(object sender, EventArgs e)
        {
            bool featuresChanged;
            lock (_locker)
            {
                // If nothing was collected yet, the old set counts as empty, so any non-empty new
                // set counts as a change.
                var oldFeatures = _features ?? new HashSet<LicenseFeature>();
                _features = CollectFeatures();

                // Example: old {VPN} and new {VPN, EmailCleaner} differ by {EmailCleaner}, so
                // Updated fires, and it is raised outside the lock.
                featuresChanged = _features.SymmetricDifference(oldFeatures).Any();
            }

            if (featuresChanged)
            {
                Updated?.Invoke(this, EventArgs.Empty);
            }
        }

        private ISet<LicenseFeature> CollectFeatures()
        {
            return _licenseFeatureCollector.CollectFeatures() ?? new HashSet<LicenseFeature>();
        }

        public event EventHandler Updated;
    }
}
