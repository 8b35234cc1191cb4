/*
 * Talks to an HTTP breach monitoring backend. It can check whether an email is subscribed, count
 * the breaches recorded for an email, and subscribe or unsubscribe an email. Each public method
 * joins a base URL, picked through a registry value, with fixed path segments. It then builds the
 * request through CreateRequestMessage, which adds a bearer token when one is given, and sends it
 * over the one HttpClient created in the constructor. The two check calls put the email in the URL
 * path. Subscribe and unsubscribe send it as a JSON body, with the product culture as
 * Accept-Language.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.Backends;
using Dalrotia.Spotlight.Common.Utils;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Core.Language;
using Dalrotia.Spotlight.Service.Plugin.PasswordManager.Http;
using DryIocAttributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.PasswordManager.IdentityAssistant
{
    [ExportEx(typeof(IBreachMonitorService))]
    public class BreachMonitorService : IBreachMonitorService
    {
        /// <summary>
        /// Path segments are concatenated directly after the base, e.g. base + "/subscriptions" +
        /// "/check" + "/" + email for the subscription check.
        /// </summary>
        private const string Subscription = "/subscriptions";
        private const string Email = "/emails";

        private const string Check = "/check";
        private const string Add = "/add";
        private const string Remove = "/remove";

        private readonly ILanguage _language;
        private readonly IRegistry _registry;
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Maps the backend key read from the registry to a base URL; NIGHTLY resolves to the same
        /// address as PROD, and DEV and TEST share one address.
        /// </summary>
        private readonly IDictionary<string, string> _baseBreachMonitorUrl = new Dictionary<string, string>
        {
            { "PROD", "https://breach-monitor-prod.example/production/dwm-lite" },
            { "ACC",  "https://breach-monitor-staging.example/staging/dwm-lite" },
            { "DEV",  "https://breach-monitor-test.example/test/dwm-lite" },
            { "TEST",  "https://breach-monitor-test.example/test/dwm-lite" },
            { "NIGHTLY", "https://breach-monitor-prod.example/production/dwm-lite" }
        };
        private readonly ILogger _logger = LoggerFactory.GetLogger<BreachMonitorService>();

        public BreachMonitorService(IHttpClientFactory httpClientFactory,
                                    ILanguage language,
                                    IRegistry registry)
        {
            _language = language;
            _registry = registry;
            _httpClient = httpClientFactory.Create();
        }

        /// <summary>
        /// Evaluated on every request, so a changed registry value applies to the next call without
        /// recreating the service; a missing value defaults to "PROD", and any key not in the table
        /// also falls back to the PROD entry.
        /// </summary>
        private Uri BaseBreachMonitorUrl
        {
            get
            {
                var breachMonitorBackendKey = _registry.GetStringValue(ProductDefinitions.RegKey, "BreachMonitorBackend", "PROD", false);
                return new Uri(_baseBreachMonitorUrl.ContainsKey(breachMonitorBackendKey)
                               ? _baseBreachMonitorUrl[breachMonitorBackendKey]
                               : _baseBreachMonitorUrl["PROD"]);
            }
        }

        /// <summary>
        /// Only status 200 counts as subscribed; every other status, including other 2xx codes,
        /// returns false.
        /// </summary>
        public async Task<bool> IsSubscribedAsync(BreachMonitorData data, string accessToken)
        {
            var request = CreateRequestMessage(new Uri($"{BaseBreachMonitorUrl}{Subscription}{Check}/{data.Email}"),
                                                    accessToken);
            var response = await _httpClient.SendAsync(request);

            _logger.Verbose("IsSubscribed: {StatusCode}", response.StatusCode);

            return response.StatusCode == HttpStatusCode.OK;
        }

        /// <summary>
        /// A null response or non-success status leaves the count at 0, so the result is
        /// HasBreaches false and BreachesCount 0 rather than an error; a body of a two-element JSON
        /// array gives HasBreaches true and BreachesCount 2.
        /// </summary>
        public async Task<BreachedData> GetBreachedDataAsync(BreachMonitorData data, string accessToken)
        {
            var request = CreateRequestMessage(new Uri($"{BaseBreachMonitorUrl}{Email}{Check}/{data.Email}"),
                                                    accessToken);

            var response = await _httpClient.SendAsync(request);

            var breachesCount = 0;
            if (response != null
                && response.IsSuccessStatusCode)
            {
                breachesCount = GetBreachesCount(await response.Content.ReadAsStringAsync());
            }

            return new BreachedData
            {
                HasBreaches = breachesCount > 0,
                BreachesCount = breachesCount
            };
        }

        /// <summary>
        /// POSTs the serialized data to /subscriptions/add; TryParseAdd skips a culture name it
        /// cannot parse instead of throwing, and any 2xx status counts as success.
        /// </summary>
        public async Task<bool> SubscribeUserToBreachMonitorAsync(BreachMonitorData data, string accessToken)
        {
            var url = $"{BaseBreachMonitorUrl}{Subscription}{Add}";

            var request = CreateRequestMessage(HttpMethod.Post, new Uri(url), accessToken);
            request.Headers.AcceptLanguage.TryParseAdd(_language.GetProductCulture().Name);
            request.Content = ConvertToStringContent(data);

            var response = await _httpClient.SendAsync(request);

            _logger.Verbose("SubscribeToBreachMonitor: {StatusCode}", response.IsSuccessStatusCode);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Mirrors the subscribe call but sends a DELETE to /subscriptions/remove, still carrying
        /// the JSON body with the email.
        /// </summary>
        public async Task<bool> UnsubscribeUserFromBreachMonitorAsync(BreachMonitorData data, string accessToken)
        {
            var url = $"{BaseBreachMonitorUrl}{Subscription}{Remove}";

            var request = CreateRequestMessage(HttpMethod.Delete, new Uri(url), accessToken);
            request.Headers.AcceptLanguage.TryParseAdd(_language.GetProductCulture().Name);
            request.Content = ConvertToStringContent(data);

            var response = await _httpClient.SendAsync(request);

            _logger.Verbose("UnsubscribeToBreachMonitor: {StatusCode}", response.IsSuccessStatusCode);

            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// The breach count is the number of elements in a top-level JSON array; a JSON object, an
        /// empty body or any other parse failure yields 0, which callers see as no breaches.
        /// </summary>
        private static int GetBreachesCount(string content)
        {
            try
            {
                return JArray.Parse(content).Count;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// GET overload used by the two check calls.
        /// </summary>
        private static HttpRequestMessage CreateRequestMessage(Uri url, string oeToken = null)
        {
            return CreateRequestMessage(HttpMethod.Get, url, oeToken);
        }

        /// <summary>
        /// The Authorization header is set only for a non-empty token; with null or an empty string
        /// the request goes out unauthenticated.
        /// </summary>
        private static HttpRequestMessage CreateRequestMessage(HttpMethod httpMethod, Uri url, string oeToken = null)
        {
            var requestMessage = new HttpRequestMessage(httpMethod, url);

            if (!string.IsNullOrEmpty(oeToken))
            {
                requestMessage.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", oeToken);
            }

            return requestMessage;
        }

        /// <summary>
        /// The JsonProperty name on BreachMonitorData makes the body {"email": ...}, sent as UTF-8
        /// application/json.
        /// </summary>
        private static StringContent ConvertToStringContent(BreachMonitorData data)
        {
            return new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
        }
    }
}
