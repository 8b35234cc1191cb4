/*
 * Reports license mapping changes in two steps. First it sends analytics events describing what
 * changed between the previous and new mappings. Then it appends a timestamped history entry when
 * the main license differs. Event details come from the update info builder, the main license from
 * the license extractor, and equality from the injected comparer. The event tracker is resolved
 * lazily on first use, inside the tracking step's error handling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Acp.Resources.ConnectClient;
using Dalrotia.Spotlight.Common.Interface.Connect;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Timer;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Licensing.Tracking
{
    [ExportEx(typeof(ILicenseUpdateTracker))]
    internal class LicenseUpdateTracker : ILicenseUpdateTracker
    {
        private readonly Lazy<ILicensingEventTracker> _eventTracker;
        private readonly ILicenseUpdateInfoBuilder _updateInfoBuilder;
        private readonly ILicenseExtractor _licenseExtractor;
        private readonly ILicenseHistoryStorage _historyStorage;
        private readonly IEqualityComparer<LicenseInformation> _licenseComparer;
        private readonly ILogger _logger = LoggerFactory.GetLogger<LicenseUpdateTracker>();
        private readonly IClock _clock;

        public LicenseUpdateTracker(
            Lazy<ILicensingEventTracker> eventTracker,
            ILicenseUpdateInfoBuilder updateInfoBuilder,
            ILicenseExtractor licenseExtractor,
            ILicenseHistoryStorage historyStorage,
            IEqualityComparer<LicenseInformation> licenseComparer,
            IClock clock)
        {
            _eventTracker = eventTracker;
            _updateInfoBuilder = updateInfoBuilder;
            _licenseExtractor = licenseExtractor;
            _historyStorage = historyStorage;
            _licenseComparer = licenseComparer;
            _clock = clock;
        }

        private ILicensingEventTracker EventTracker => _eventTracker.Value;

        public void TrackLicenseUpdate(
            ICollection<LicenseMapping> previousMappings,
            ICollection<LicenseMapping> newMappings)
        {
            // Null collections are treated as empty, so both steps below can enumerate them.
            previousMappings = previousMappings ?? Array.Empty<LicenseMapping>();
            newMappings = newMappings ?? Array.Empty<LicenseMapping>();

            // Tracking runs first and swallows its own errors, so history recording still runs. A
            // failure in history recording is logged and rethrown to the caller.
            TrackLicenseUpdateInfo(previousMappings, newMappings);
            RecordLicenseHistory(previousMappings, newMappings);
        }

        private void RecordLicenseHistory(
            IEnumerable<LicenseMapping> previousMappings,
            IEnumerable<LicenseMapping> newMappings)
        {
            try
            {
                var previous = _licenseExtractor.ExtractMainLicense(previousMappings);
                var current = _licenseExtractor.ExtractMainLicense(newMappings);

                // History gets an entry only when the main license changes under the injected
                // comparer, stamped with the clock's UTC time.
                var licenseChanged = !_licenseComparer.Equals(previous, current);
                if (!licenseChanged) return;

                RecordLicenseHistory(current);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Failed to record license history");
                throw;
            }
        }

        private void RecordLicenseHistory(LicenseInformation license)
        {
            _historyStorage.Add(new LicenseEntry(_clock.UtcNow, license));

            _logger.Debug(@"New main license:
                        LicenseId : {LicenseId},
                        Type : {Type},
                        ExpirationDate : {ExpirationDate},
                        IsSubscriptionEnabled:{IsSubscriptionEnabled}",
                license.LicenseId, license.Type, license.ExpirationDate, license.IsSubscriptionEnabled);
        }

        private void TrackLicenseUpdateInfo(
            ICollection<LicenseMapping> previousMappings,
            ICollection<LicenseMapping> newMappings)
        {
            try
            {
                var updateInfo = _updateInfoBuilder.Build(previousMappings, newMappings);

                // An update info reporting no updated accounts is tracked as a lost profile
                // address.
                if (!updateInfo.DidUpdateAccounts)
                {
                    _logger.Information("Profile changed to empty address");
                    EventTracker.LicenseChanged("profile_mailaddress_lost");
                }

                // Losing cached paid licenses is reported as a partial loss when some paid license
                // remains in the new mappings, and as a fallback to free otherwise.
                if (updateInfo.CachedPaidNoLongerUsed.Any())
                    EventTracker.LicenseChanged(updateInfo.NewPaid.Any() ? "some_paid_license_lost" : "paid_license_lost_fallback_to_free");

                // One event is sent for each mapping that the update info keeps from the cache.
                foreach (var keepMapping in updateInfo.Keep)
                {
                    _logger.Debug("Keeping downgraded license in cache {LicenseId}", keepMapping.License?.LicenseId);
                    EventTracker.LicenseChanged("paid_license_from_cache_keeped");
                }

                // Previous mappings are keyed by their string form. Two with the same string make
                // ToDictionary throw; the catch below logs that, and the remaining events for this
                // update are skipped.
                var previousMappingsMap = previousMappings.ToDictionary(mapping => mapping.ToString(), mapping => mapping);

                foreach (var mapping in newMappings)
                {
                    var isPaid = mapping.License.IsPro();

                    // Example: previous [A free] and new [A paid, B free] give
                    // license_cache_updated_paid for A and license_cache_new_free for B, matched
                    // by string form.
                    var isUpdate = previousMappingsMap.ContainsKey(mapping.ToString());

                    if (isUpdate)
                        TrackLicenseCacheUpdate(isPaid);
                    else
                        TrackLicenseCacheNew(isPaid);
                }
            }
            catch (Exception e)
            {
                // Errors from a disposed container or a disposed object are logged as warnings,
                // and all others as errors. In either case nothing is rethrown.
                var logLevel = e is DryIoc.ContainerException exception &&
                               exception.Error == DryIoc.Error.ContainerIsDisposed ||
                               e is ObjectDisposedException
                    ? Serilog.Events.LogEventLevel.Warning
                    : Serilog.Events.LogEventLevel.Error;
                _logger.Write(logLevel, e, "Failed to track license update info");
            }
        }

        /// <summary>
        /// Both helpers pick the event name only by whether the mapping's license is paid.
        /// </summary>
        private void TrackLicenseCacheUpdate(bool isPaid)
        {
            EventTracker.LicenseChanged(isPaid ? "license_cache_updated_paid" : "license_cache_updated_free");
        }

        private void TrackLicenseCacheNew(bool isPaid)
        {
            EventTracker.LicenseChanged(isPaid ? "license_cache_new_paid" : "license_cache_new_free");
        }
    }
}
