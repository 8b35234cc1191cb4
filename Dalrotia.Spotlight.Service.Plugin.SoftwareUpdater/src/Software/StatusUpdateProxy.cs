/*
 * Wraps the SDK updater client made by the factory and adds exclusion data to scan results before
 * they go out. Each non-empty set of found products is stored in the product cache, the
 * excluded-products migration runs, and every found product gets its IsExcluded flag from the
 * cache. Status and last-scan queries do this work on the caller's thread. Status change events
 * from the inner client are handed to a dedicated event loop, processed there, and then raised
 * again. Starting a scan also records the scan time in the active user's settings.
 */
using System.Linq;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Threading;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.Caching;
using Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software
{
    /// <summary>
    /// Processing changes the returned objects in place, and the Process methods return the same
    /// instances they receive.
    /// </summary>
    [ExportEx(typeof(ISwuSpotlightClient), IfAlreadyExported.AppendNotKeyed)]
    internal class StatusUpdateProxy : ISwuSpotlightClient
    {
        private readonly IProductCache _productCache;
        private readonly IExcludedProductsMigration _excludedProductsMigration;
        private readonly Service.Core.Interface.Settings.ISettingsFactory _settingsFactory;
        private readonly IClock _clock;
        private readonly IEventLoop _eventLoop;
        private readonly ISwuSpotlightClient _innerClient;

        public StatusUpdateProxy(
            IOpswatSdkClientFactory opswatClientFactory,
            IProductCache productCache,
            IEventLoopFactory eventLoopFactory,
            IExcludedProductsMigration excludedProductsMigration,
            Service.Core.Interface.Settings.ISettingsFactory settingsFactory,
            IClock clock)
        {
            _productCache = productCache;
            _excludedProductsMigration = excludedProductsMigration;
            _settingsFactory = settingsFactory;
            _clock = clock;
            // Status change handling is queued on this named loop, so subscribers are not invoked
            // within the inner client's raising call.
            _eventLoop = eventLoopFactory.Create("SwuAdapter");
            _innerClient = opswatClientFactory.Create();
            // Subscribing in the constructor means inner events are relayed as soon as the proxy
            // exists.
            _innerClient.StatusChanged += OnStatusChanged;
        }

        public event System.EventHandler<StatusChangedEventArgs> StatusChanged;

        /// <summary>
        /// Subscriptions pass straight to the inner client, so these events neither go through the
        /// event loop nor receive any processing.
        /// </summary>
        public event System.EventHandler<System.DateTimeOffset> LastUpdateAttemptTimestampChanged
        {
            add => _innerClient.LastUpdateAttemptTimestampChanged += value;
            remove => _innerClient.LastUpdateAttemptTimestampChanged -= value;
        }

        public Maybe<SdkVersion> GetSdkVersion() => _innerClient.GetSdkVersion();

        public Maybe<bool> InitiateScan(System.TimeSpan timeout)
        {
            // The timestamp is written only when an active user's settings exist. It is written
            // before the scan request, so it is recorded even if the scan does not start.
            _settingsFactory.GetCurrentActiveUser().MatchSome(settings =>
                settings.Write(SettingsSections.SoftwareUpdater, "LastScanDateTimeUtc", _clock.UtcNow));
            return _innerClient.InitiateScan(timeout);
        }

        public Maybe<bool> InitiateUpdate(ProductIdentifier product) => _innerClient.InitiateUpdate(product);

        public Maybe<ScanResult> GetLastScanResult() => _innerClient.GetLastScanResult().Select(Process);

        public Maybe<Status> GetStatus() => _innerClient.GetStatus().Select(Process);

        public Maybe<System.DateTimeOffset> GetLastUpdateAttemptTimestamp() => _innerClient.GetLastUpdateAttemptTimestamp();

        public void Dispose()
        {
            _innerClient?.Dispose();
            (_eventLoop as System.IDisposable)?.Dispose();
        }

        private Status Process(Status status)
        {
            Process(status?.ScanResult);
            return status;
        }

        private ScanResult Process(ScanResult scanResult)
        {
            // A null result, or one with a null or empty FoundProducts, comes back unchanged and
            // leaves the cache untouched.
            if (scanResult == null || scanResult.FoundProducts?.Any() != true)
            {
                return scanResult;
            }

            // The cache receives this scan's products before the migration and the excluded lookup
            // that follow.
            _productCache.SetDetectedProducts(scanResult.FoundProducts.Values);
            _excludedProductsMigration.Run();

            // The IDs go into a hash set so each found product can be looked up quickly.
            var excludedProducts = _productCache.GetExcludedProducts()
                                                .Select(product => product.Id)
                                                .ToHashSet();
            // The flag is assigned on every found product, so a product that is no longer excluded
            // is reset to false.
            scanResult.FoundProducts.Values.ForEach(product =>
            {
                product.IsExcluded = excludedProducts.Contains(product.Id);
            });

            return scanResult;
        }

        /// <summary>
        /// The handler only queues the work and returns.
        /// </summary>
        private void OnStatusChanged(object sender, StatusChangedEventArgs e)
        {
            _eventLoop.ExecuteAsync(() => OnStatusChanged(e));
        }

        /// <summary>
        /// Runs on the event loop. The scan result is processed before subscribers see the args, so
        /// they receive current IsExcluded flags.
        /// </summary>
        private void OnStatusChanged(StatusChangedEventArgs args)
        {
            Process(args?.Status?.ScanResult);
            StatusChanged?.Invoke(this, args);
        }
    }
}
