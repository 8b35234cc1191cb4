/*
 * Supplies country information as a reactive property that is filled first from the cache or one
 * HTTP GET, then refreshed each time the scheduler calls Execute. The constructor wires the whole
 * pipeline: a start-up fetch retried with back-off, followed by refreshes signalled through a
 * subject. Only the newest refresh is kept and repeated values are dropped. Each distinct value
 * that holds information is written back to the cache. The property starts from the cached value
 * before any fetch completes.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Dalrotia.Functional;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Interface.Services.CountryInfo;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Core.Reactive;
using Dalrotia.Spotlight.Service.Core.Scheduler;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Configuration;
using Dalrotia.Spotlight.Service.ConnectServicesClient.JsonApi;
using Dalrotia.Spotlight.Service.ConnectServicesClient.Rest;
using DryIocAttributes;
using DynamicData.Kernel;
using Serilog;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.CountryInfo
{
    [ExportEx(typeof(ICountryInfoProvider), IfAlreadyExported.AppendNotKeyed)]
    [ExportEx(typeof(ISchedulerExecutor), IfAlreadyExported.AppendNotKeyed)]
    internal sealed class CountryInfoProvider : ICountryInfoProvider, ISchedulerExecutor, IDisposable
    {
        private readonly IRestClient _client;
        private readonly IBackendConfiguration _backendConfiguration;
        private readonly ICountryInfoCache _countryInfoCache;
        private readonly ILogger _logger = LoggerFactory.GetLogger<CountryInfoProvider>();
        /// <summary>
        /// Each OnNext starts a new fetch in the refresh stream; after start-up it is the only
        /// trigger for fetching.
        /// </summary>
        private readonly Subject<Unit> _refresh = new Subject<Unit>();

        public CountryInfoProvider(
            IRestClientFactory clientFactory,
            IBackendConfiguration backendConfiguration,
            ICountryInfoCache countryInfoCache)
        {
            _client = clientFactory.Create();
            _backendConfiguration = backendConfiguration;
            _countryInfoCache = countryInfoCache;

            // Switch ignores the result of an earlier fetch still running when a newer refresh
            // arrives, so only the latest request feeds the property.
            var countryCodes = _refresh.Select(_ => Observable.StartAsync(FetchCountryInfoAsync))
                .Switch()
                .RetryWithBackOff<Maybe<ICountryInfo>, Exception>(BackOffStrategy);

            // Concat subscribes to the refresh stream only after the start-up fetch completes, so
            // Execute calls made before then are not seen. DistinctUntilChanged keeps an unchanged
            // refresh from pushing the same value again.
            CurrentCountryInfoFeed = Observable.StartAsync(GetInitialCountryInfoAsync)
                .RetryWithBackOff<Maybe<ICountryInfo>, Exception>(BackOffStrategy)
                .Concat(countryCodes)
                .DistinctUntilChanged()
                .Do(info => info.MatchSome(_countryInfoCache.Update))
                .ToProperty(_countryInfoCache.Get());
        }

        public IReactiveProperty<Maybe<ICountryInfo>> CurrentCountryInfoFeed { get; }

        public Guid ExecutorId => Definitions.Executors[TaskExecutor.TradeComplianceCheck];

        public bool CanExecute(ExecuteMode mode, string arguments)
        {
            // Return true indefinitely. The execution is a manual one, and will be done always
            return true;
        }

        public bool IsValidJob(ExecuteMode mode, string arguments)
        {
            // Return true indefinitely. The execution is a manual one, and will be done always
            return true;
        }

        public bool Execute(ExecuteMode mode, string arguments)
        {
            // The fetch runs asynchronously, so true only means a refresh was requested, not that
            // it succeeded.
            _refresh.OnNext(Unit.Default);
            return true;
        }

        public void Dispose()
        {
            _refresh.Dispose();

            CurrentCountryInfoFeed.Dispose();
        }

        private async Task<Maybe<ICountryInfo>> GetInitialCountryInfoAsync()
        {
            // A cached value that holds information skips the network at start-up; an empty cache
            // falls through to a fetch.
            var initialCountryInfo = _countryInfoCache.Get();
            return IsValidCountryInfo(initialCountryInfo)
                ? initialCountryInfo
                : await FetchCountryInfoAsync();
        }

        private async Task<Maybe<ICountryInfo>> FetchCountryInfoAsync()
        {
            _logger.Debug("Fetching country information...");
            // An error result from the REST client is logged and turned into None rather than
            // thrown, so it reaches the check below like an empty answer.
            var countryInfo = (await _client.SendAsync<Maybe<ICountryInfo>>(HttpMethod.Get, GetResourceUri()))
                .Match(
                    info => info,
                    error =>
                    {
                        _logger.Warning("Error while requesting country information: {Error}", error.Error);
                        return Maybe.None;
                    });
            _logger.Debug("New country information: {CountryInfo}", countryInfo);
            // Throwing on None makes the back-off retry repeat the request instead of publishing
            // an empty value.
            if (!IsValidCountryInfo(countryInfo))
            {
                _logger.Debug("Fetching country information...");
                throw new InvalidOperationException("Country info condition is not met");
            }
            return countryInfo;
        }

        private static bool IsValidCountryInfo(Maybe<ICountryInfo> countryInfo)
        {
            return countryInfo.HasValue();
        }

        private Uri GetResourceUri()
        {
            return _backendConfiguration.BaseUri.AppendPath("/v2/ping");
        }

        private static TimeSpan? BackOffStrategy(Exception exception, int attempt)
        {
            // The delay is the square of the attempt number in seconds, capped at 30 minutes:
            // attempt 3 waits 9 s, and attempt 50 would wait 2500 s but is cut to 1800 s. A delay
            // is always returned, so this strategy never ends the retries.
            var max = TimeSpan.FromMinutes(30);
            return TimeSpan.FromSeconds(Math.Min(Math.Pow(attempt, 2), max.TotalSeconds));
        }
    }
}
