/*
 * Keeps one cached set of license mappings under a single cache key and turns it into license
 * information for callers. The synchronous getters read the cache without waiting, while the async
 * getters await a backend refresh when the cache needs one. Refreshes go through
 * TryGetOrUpdateMappingsAsync, which asks the caching pipeline to rebuild stale entries from the
 * backend. When the backend result differs from the previous mappings, the update tracker is told,
 * the new mappings are pushed into the feed subject, and LicenseChanged is raised. InvalidateCache
 * sets the cached container's lifetime to the minimum and starts such a refresh in the background.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Caching;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Reactive;
using Dalrotia.Spotlight.Service.Licensing.Cache;
using Dalrotia.Spotlight.Service.Licensing.Tracking;
using Serilog;
using ExportExAttribute = DryIocAttributes.ExportExAttribute;
using IfAlreadyExported = DryIocAttributes.IfAlreadyExported;

namespace Dalrotia.Spotlight.Service.Licensing
{
    [ExportEx(typeof(ILicenseProvider), IfAlreadyExported.AppendNotKeyed)]
    [ExportEx(typeof(ILicenseCacheInvalidator), IfAlreadyExported.AppendNotKeyed)]
    internal class LicenseProvider : ILicenseProvider, ILicenseCacheInvalidator, IDisposable
    {
        private readonly ILicenseExtractor _licenseExtractor;
        private readonly ILicenseBackend _licenseBackend;
        private readonly ICachingPipeline<LicenseMappingContainer> _cachingPipeline;
        private readonly IEqualityComparer<ICollection<LicenseMapping>> _mappingEqualityComparer;
        private readonly ILicenseUpdateTracker _updateTracker;
        private readonly ITaskRunner _taskRunner;

        /// <summary>
        /// Carries each changed mapping set from TryGetOrUpdateMappingsAsync into MainLicenseFeed,
        /// and is disposed in Dispose.
        /// </summary>
        private readonly Subject<ICollection<LicenseMapping>> _feedUpdates = new Subject<ICollection<LicenseMapping>>();
        private readonly ILogger _logger = LoggerFactory.GetLogger<LicenseProvider>();

        public event EventHandler LicenseChanged;
        public IObservable<LicenseInformation> MainLicenseFeed { get; }

        public LicenseProvider(
            ILicenseExtractor licenseExtractor,
            ILicenseBackend licenseBackend,
            ICachingPipeline<LicenseMappingContainer> cachingPipeline,
            IEqualityComparer<ICollection<LicenseMapping>> mappingEqualityComparer,
            IEqualityComparer<LicenseInformation> licenseEqualityComparer,
            ILicenseUpdateTracker updateTracker,
            ITaskRunner taskRunner)
        {
            _licenseExtractor = licenseExtractor;
            _licenseBackend = licenseBackend;
            _cachingPipeline = cachingPipeline;
            _mappingEqualityComparer = mappingEqualityComparer;
            _updateTracker = updateTracker;
            _taskRunner = taskRunner;

            // The FromAsync part calls GetMainLicenseAsync when subscribed, and each pushed
            // mapping set adds its extracted main license. The injected comparer drops a value
            // equal to the one just before it, so a refresh that leaves the main license unchanged
            // emits nothing. RefCount shares the resulting source among subscribers.
            MainLicenseFeed = Observable
                .Merge(
                    Observable.FromAsync(GetMainLicenseAsync),
                    _feedUpdates.Select(_licenseExtractor.ExtractMainLicense)
                )
                .DistinctUntilChanged(licenseEqualityComparer)
                .ReplayLatest()
                .RefCount();
        }

        /// <summary>
        /// Does not wait on the backend; see GetCachedMappings for what happens when the cached
        /// entry is stale.
        /// </summary>
        public LicenseInformation GetMainLicense() => _licenseExtractor.ExtractMainLicense(GetCachedMappings());

        public async Task<LicenseInformation> GetMainLicenseAsync()
            => _licenseExtractor.ExtractMainLicense(await TryGetOrUpdateMappingsAsync());

        public LicenseInformation GetLicense(Product product) => _licenseExtractor.ExtractLicense(product, GetCachedMappings());

        public async Task<LicenseInformation> GetLicenseAsync(Product product)
            => _licenseExtractor.ExtractLicense(product, await TryGetOrUpdateMappingsAsync());

        public void InvalidateCache()
        {
            _logger.Information("Invalidating license cache");
            // Keeps the cached mappings but gives their container a TimeSpan.MinValue lifetime, so
            // synchronous readers still get the old data until the refresh started below replaces
            // it.
            _cachingPipeline.CreateAndAdd(LicenseCacheKey.Instance, value => value.Select(container =>
            {
                container.ExpiresIn = TimeSpan.MinValue;
                return container;
            }));
            StartMappingsUpdate();
        }

        public void Dispose() => _feedUpdates?.Dispose();

        /// <summary>
        /// When the pipeline hands over stale mappings, a background refresh is started and the
        /// stale mappings are still returned at once. An empty cache result becomes an empty array
        /// through ExtractMappings.
        /// </summary>
        private IEnumerable<LicenseMapping> GetCachedMappings() => ExtractMappings(_cachingPipeline.GetNonUpdating(
            LicenseCacheKey.Instance,
            staleMappings =>
            {
                StartMappingsUpdate();
                return staleMappings;
            }));

        private void StartMappingsUpdate()
        {
            // The started task is not awaited here; errors are logged and swallowed inside
            // TryGetOrUpdateMappingsAsync.
            _taskRunner.StartOnThreadPoolThread(() => TryGetOrUpdateMappingsAsync());
        }

        /// <summary>
        /// Any exception from the update is logged and not rethrown. In that case the method
        /// returns an empty collection and reports no change, so the async getters then extract
        /// from no mappings.
        /// </summary>
        private async Task<ICollection<LicenseMapping>> TryGetOrUpdateMappingsAsync()
        {
            var hasChanges = false;
            ICollection<LicenseMapping> mappings = Array.Empty<LicenseMapping>();

            try
            {
                _logger.Information("Starting license mappings update");
                (mappings, hasChanges) = await GetOrUpdateMappingsAsync();
                _logger.Information("Finished license mappings update. Changes exist: {HasChanges}", hasChanges);

            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Could not update license mappings");
            }

            // Feed subscribers and LicenseChanged handlers run on a thread-pool thread, not inside
            // this call, so the caller awaiting the mappings is not held up by them.
            if (hasChanges)
            {
                _taskRunner.StartOnThreadPoolThread(() =>
                {
                    _feedUpdates.OnNext(mappings);
                    LicenseChanged?.Invoke(this, EventArgs.Empty);
                });
            }

            return mappings;
        }

        /// <summary>
        /// isUpdated is set only inside the factory passed to the pipeline, so when the cached
        /// entry is served without rebuilding, the result reports no update.
        /// </summary>
        private async Task<(ICollection<LicenseMapping> mappings, bool didUpdate)> GetOrUpdateMappingsAsync()
        {
            var isUpdated = false;

            Maybe<LicenseMappingContainer> mappings = await _cachingPipeline.GetOrUpdateAsync(
                LicenseCacheKey.Instance,
                async staleMappings =>
                {
                    var (newLicenseMappings, didUpdate) =
                        await GetBackendMappingsAsync(ExtractMappings(staleMappings));
                    isUpdated = didUpdate;

                    // A freshly built container is given a lifetime of seven days.
                    return new LicenseMappingContainer
                    {
                        Mappings = newLicenseMappings,
                        ExpiresIn = TimeSpan.FromDays(7)
                    }.AsJust<LicenseMappingContainer>();
                });

            return (ExtractMappings(mappings), isUpdated);
        }

        private async Task<(LicenseMapping[] newMappings, bool didUpdate)> GetBackendMappingsAsync(
            ICollection<LicenseMapping> previousMappings)
        {
            _logger.Information("Collecting mappings from license backend");
            LicenseMapping[] newMappings = await _licenseBackend.GetLicenseMappingsAsync();
            _logger.Information("Mappings collected");

            // Change is decided by the injected comparer, not by reference; only a difference
            // reaches the update tracker.
            bool isUpdated = _mappingEqualityComparer.Equals(previousMappings, newMappings) == false;
            if (isUpdated)
                _updateTracker.TrackLicenseUpdate(previousMappings, newMappings);

            return (newMappings, isUpdated);
        }

        /// <summary>
        /// An empty Maybe becomes an empty array.
        /// </summary>
        private static ICollection<LicenseMapping> ExtractMappings(Maybe<LicenseMappingContainer> maybeContainer) =>
            maybeContainer.Select(container => container.Mappings).ValueOr(Array.Empty<LicenseMapping>());
    }
}
