/*
 * Keeps an in-memory cache of the licensed features fetched from ILicenseFeatureServiceClient and
 * answers feature queries from it. Reads go through a double-checked lock that reloads the set
 * when it is missing or older than ten minutes. FeaturesUpdated from the client forces a reload
 * under the same lock. After each reload the new set is compared with the previous one, and only a
 * change is logged and announced through Updated, one second later on a thread-pool thread.
 */
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Licensing;
using Dalrotia.Spotlight.Common.Interface.Services;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Timer;
using DryIoc;
using DryIocAttributes;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Dalrotia.Spotlight.UI.Common.Services.Licensing
{
    [ExportEx(typeof(ILicenseFeatureProvider))]
    public class LicenseFeatureProvider : ILicenseFeatureProvider
    {
        private readonly TimeSpan _cacheExpirationInterval = TimeSpan.FromMinutes(10);
        private readonly ILicenseFeatureServiceClient _licenseFeatureService;
        private readonly IClock _clock;
        private readonly ITaskRunner _taskRunner;
        private readonly ILogger _logger = LoggerFactory.GetLogger<LicenseFeatureProvider>(Component.CommonUi);
        private readonly object _locker = new object();
        /// <summary>
        /// Replaced as a whole on each reload and never changed in place, so the unlocked read in
        /// GetOrCollectFeatures sees either the old set or the new one.
        /// </summary>
        private ISet<LicenseFeature> _features;
        private DateTime _lastUpdateDate;

        public LicenseFeatureProvider(ILicenseFeatureServiceClient licenseFeatureService, IClock clock, ITaskRunner taskRunner)
        {
            _licenseFeatureService = licenseFeatureService;
            _clock = clock;
            _taskRunner = taskRunner;
            _licenseFeatureService.FeaturesUpdated += OnFeaturesUpdated;
        }

        public event EventHandler Updated;

        /// <summary>
        /// The comparison is strict: with the last update at minute 0, a read at minute 10 still
        /// uses the cache, and any later read reloads. Before the first load, the default date
        /// counts as expired.
        /// </summary>
        private bool IsCacheExpired => _lastUpdateDate < _clock.UtcNow - _cacheExpirationInterval;

        public bool HasFeature(LicenseFeature feature)
        {
            return GetAllFeatures().Contains(feature);
        }

        /// <summary>
        /// Returns a copy so callers cannot alter the cached set.
        /// </summary>
        public ISet<LicenseFeature> GetAllFeatures() => GetOrCollectFeatures().ToHashSet();

        private ISet<LicenseFeature> GetOrCollectFeatures()
        {
            var features = _features;
            if (features != null && !IsCacheExpired) {
                return features;
            }

            lock (_locker) {
                // Checked again inside the lock so that threads queued behind a reload reuse its
                // result instead of calling the host again.
                if (_features == null || IsCacheExpired) {
                    UpdateFeatures();
                }
                return _features;
            }
        }

        private void OnFeaturesUpdated(object sender, DefaultArgs e)
        {
            lock (_locker) {
                UpdateFeatures();
            }
        }

        private void UpdateFeatures()
        {
            // Starting from an empty set means the first load announces Updated only if it finds
            // at least one feature.
            var oldFeatures = _features ?? new HashSet<LicenseFeature>();
            _features = CollectFeatures();
            _lastUpdateDate = _clock.UtcNow;

            if (!_features.SymmetricDifference(oldFeatures).Any()) return;

            _logger.Debug("License features updated. New features: {New}, Old features: {Old}", string.Join(", ", _features), string.Join(", ", oldFeatures));

            ScheduleUpdateEvent();
        }

        private void ScheduleUpdateEvent()
        {
            // The event is raised outside the lock and after a one-second delay, and each detected
            // change schedules its own event.
            _taskRunner.StartOnThreadPoolThread(async () =>
            {
                await _taskRunner.Delay(TimeSpan.FromSeconds(1), CancellationToken.None);
                Updated?.Invoke(this, System.EventArgs.Empty);
            });
        }

        /// <summary>
        /// A null feature array from the host is treated as no features.
        /// </summary>
        private ISet<LicenseFeature> CollectFeatures() => (_licenseFeatureService.GetAllFeatures()
                                                                                 .Features ?? Array.Empty<LicenseFeature>())
                                                                                 .ToHashSet();
    }
}
