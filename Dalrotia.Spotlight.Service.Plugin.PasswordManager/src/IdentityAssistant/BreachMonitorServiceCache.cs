/*
 * Sits in front of the breach monitor service and keeps breach results per email in a list
 * persisted as JSON in global settings. GetBreachedDataAsync answers from that list when an entry
 * for the email has data. Otherwise it asks the backend with a token from IAccessToken, records
 * the result with a UTC timestamp, and writes the whole list back. The list is loaded lazily on
 * the first lookup or update. Subscription checks are not cached. SubscribeAsync checks the
 * current email's subscription first and calls the wrapper to subscribe only when that check does
 * not confirm an existing one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Response;
using Dalrotia.Spotlight.Plugin.PasswordManager.Interface.Services;
using Dalrotia.Spotlight.Service.Plugin.PasswordManager.Authentication;
using Dalrotia.Spotlight.Service.Core.Interface.Settings;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Serialization;
using Dalrotia.Spotlight.Common.Utils.Settings;
using Dalrotia.Spotlight.Common.Utils.Timer;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.IdentityAssistant
{
    [ExportEx(typeof(IBreachMonitorServiceCache))]
    internal class BreachMonitorServiceCache : IBreachMonitorServiceCache
    {
        /// <summary>
        /// Settings key, under the WCAPluginSettings section, that holds the serialized cache list.
        /// </summary>
        private static string ResourcesKey => "Cache.IdentityAssistant.SmartScan";

        private readonly IAccessToken _accessToken;
        private readonly IBreachMonitorService _breachMonitorService;
        private readonly IBreachMonitorServiceWrapper _breachMonitorServiceWrapper;
        private readonly IGlobalSettings _settings;
        private readonly IClock _clock;
        private readonly IEmailServiceHost _emailService;
        private readonly IJsonConverter _jsonConverter;
        /// <summary>
        /// Lazy defers reading and deserializing settings until the first Get or Put and then
        /// reuses the same list for the lifetime of this instance.
        /// </summary>
        private readonly Lazy<List<CacheDataSubscription>> _data;

        private readonly ILogger _logger = LoggerFactory.GetLogger<BreachMonitorServiceCache>();

        public BreachMonitorServiceCache(IAccessToken accessToken,
                                         IBreachMonitorService breachMonitorService,
                                         IBreachMonitorServiceWrapper breachMonitorServiceWrapper,
                                         IGlobalSettings settings,
                                         IClock clock,
                                         IEmailServiceHost emailService,
                                         IJsonConverter jsonConverter)
        {
            _accessToken = accessToken;
            _breachMonitorService = breachMonitorService;
            _breachMonitorServiceWrapper = breachMonitorServiceWrapper;
            _settings = settings;
            _clock = clock;
            _emailService = emailService;
            _jsonConverter = jsonConverter;
            _data = new Lazy<List<CacheDataSubscription>>(Load);
        }

        /// <summary>
        /// Always goes to the backend; the cache holds only breach data, never subscription state.
        /// </summary>
        public async Task<bool> IsSubscribedAsync(BreachMonitorData data)
        {
            var isSubscribed = await _breachMonitorService.IsSubscribedAsync(data, await _accessToken.GetAsync());

            _logger.Verbose("Subscribed from backend: {IsSubscribed}", isSubscribed);

            return isSubscribed;
        }

        /// <summary>
        /// An entry whose Data is null counts as a miss, and a hit returns the stored object itself
        /// rather than a copy made here.
        /// </summary>
        public async Task<BreachedData> GetBreachedDataAsync(BreachMonitorData data)
        {
            if (Get(data.Email).TryGetValue(out var cacheData)
                && cacheData.Data != null)
            {
                _logger.Verbose("Breached data from cache: {HasBreaches}", cacheData.Data.HasBreaches);
                return cacheData.Data;
            }

            // Whatever the service returns is cached, including the zero-count result it builds
            // for a failed request, so later calls for this email are answered from the cache.
            var breachedData = await _breachMonitorService.GetBreachedDataAsync(data, await _accessToken.GetAsync());

            Put(data.Email, breachedData);

            _logger.Verbose("Breached data from backend: {HasBreaches}", breachedData.HasBreaches);

            return breachedData;
        }

        /// <summary>
        /// isEmailAvailable is reused: it ends true only when an email exists and the backend
        /// reports it subscribed; in every other case the wrapper is asked to subscribe, and it
        /// reads the email and a new token on its own.
        /// </summary>
        public async Task<bool> SubscribeAsync()
        {
            var emailResponse = _emailService.GetEmail();
            var isEmailAvailable = emailResponse.IsEmailAvailable;
            if (isEmailAvailable)
            {
                isEmailAvailable = await IsSubscribedAsync(new BreachMonitorData { Email = emailResponse.Email });
            }

            if (isEmailAvailable)
            {
                _logger.Verbose("Already subscribed");
                return true;
            }

            var response = await _breachMonitorServiceWrapper.SubscribeAsync();

            _logger.Verbose("Subscribing, result from backend: {Result}", response);

            return response;
        }

        /// <summary>
        /// A missing or empty settings value and any exception while reading or deserializing both
        /// produce an empty list, so a corrupt cache starts over instead of failing lookups.
        /// </summary>
        private List<CacheDataSubscription> Load()
        {
            try
            {
                var json = _settings.Read(SettingsSections.WCAPluginSettings, ResourcesKey, string.Empty);
                if (string.IsNullOrEmpty(json))
                {
                    _logger.Warning("Invalid cached data to load");
                    return new List<CacheDataSubscription>();
                }

                _logger.Verbose("Loading cached data: {JsonPayload}", json);
                return _jsonConverter.Deserialize<List<CacheDataSubscription>>(json);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Failed to load cached data");
                return new List<CacheDataSubscription>();
            }
        }

        /// <summary>
        /// Rewrites the entire list on each call; it runs after every Put.
        /// </summary>
        private void Save()
        {
            _logger.Verbose("Saving cached data");
            _settings.Write(SettingsSections.WCAPluginSettings, ResourcesKey, _jsonConverter.SerializeObject(_data.Value));
        }

        /// <summary>
        /// Matches email case-insensitively with ordinal comparison and takes the first match; the
        /// found entry converts implicitly to a Maybe with a value.
        /// </summary>
        private Maybe<CacheDataSubscription> Get(string email)
        {
            var result = _data.Value.FirstOrDefault(e => e.Email.Equals(email, StringComparison.OrdinalIgnoreCase));
            if (result == null)
                return Maybe<CacheDataSubscription>.None;
            return result;
        }

        /// <summary>
        /// Updates an existing entry in place, refreshing its timestamp, or appends a new one, then
        /// persists immediately.
        /// </summary>
        private void Put(string email, BreachedData breachedData)
        {
            _logger.Verbose("Updating cache for {Email} with breached data", email);

            Get(email).Match(e =>
            {
                e.TimeStamp = _clock.UtcNow;
                e.Data = breachedData;
            },
            () => {
                _data.Value.Add(new CacheDataSubscription { TimeStamp = _clock.UtcNow, Email = email, Data = breachedData });
            });

            Save();
        }

        /// <summary>
        /// Shape of each persisted cache entry; TimeStamp is set from the injected clock in UTC.
        /// </summary>
        private class CacheDataSubscription
        {
            public DateTime TimeStamp { get; set; }
            public string Email { get; set; }
            public BreachedData Data { get; set; }
        }
    }
}
