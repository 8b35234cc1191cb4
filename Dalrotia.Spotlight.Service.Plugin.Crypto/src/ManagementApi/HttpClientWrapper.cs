/*
 * Sends JSON-based GET, DELETE, POST and PUT calls through one HttpClient that each instance
 * creates from a factory and disposes with itself. Every verb method first calls
 * UpdateRequestHeaders to set the auth headers on the client's default headers. It then sends the
 * request, logs the status and body at debug level and returns the body text or a success flag. A
 * cancellation or timeout is turned into an empty string or false. AddUrlParams is a static helper
 * that builds query strings for these URLs.
 */
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Core.Account;
using Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Interfaces;
using Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi.Internal;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using DryIocAttributes;
using Serilog;
using System.Web;

namespace Dalrotia.Spotlight.Service.Plugin.Crypto.ManagementApi
{
    [ExportEx(typeof(IHttpClient))]
    public class HttpClientWrapper : IHttpClient, IDisposable
    {
        /// <summary>
        /// Created once when the type is initialized, so every instance passes the same Guid to the
        /// factory.
        /// </summary>
        private static readonly Guid SelsarexTraceId = Guid.NewGuid();
        private readonly ILogger _logger = LoggerFactory.GetLogger<HttpClientWrapper>(Dalrotia.Spotlight.Common.Utils.Logging.Component.CryptoPlugin);
        private readonly IUserAccount _userAccount;
        private readonly HttpClient _client;
        private readonly ICryptoEnvironmentProvider _environmentProvider;

        public HttpClientWrapper(
            IUserAccount userAccount,
            ICryptoEnvironmentProvider environmentProvider,
            IHttpClientFactory httpClientFactory)
        {
            _userAccount = userAccount;
            _environmentProvider = environmentProvider;
            _client = httpClientFactory.Create(SelsarexTraceId);
        }

        public async Task<string> GetAsync(Uri url)
        {
            // Default headers apply to all later requests on this client, so they are refreshed
            // before each send. That way a changed BearerToken on the account takes effect.
            UpdateRequestHeaders();

            try
            {
                var response = await _client.GetAsync(url);
                // A missing body gives null, while a cancellation gives an empty string. A
                // non-success status does not throw, so its body is returned like any other.
                // Exceptions other than cancellation propagate to the caller.
                var content = response.Content == null ? null : await response.Content.ReadAsStringAsync();
                _logger.Debug("Response for GET {0}: {1}\n{2}", url.AbsoluteUri, response.StatusCode, content);
                return content;
            }
            catch (TaskCanceledException)
            {
                _logger.Debug("GET request was canceled");
                return string.Empty;
            }
        }

        public async Task<bool> DeleteAsync(Uri url)
        {
            UpdateRequestHeaders();

            try
            {
                var response = await _client.DeleteAsync(url);
                _logger.Debug("Response for DELETE {0}:\n{1}", url.AbsoluteUri, response.StatusCode);
                // Only the status is used here and the response body is never read.
                return response.IsSuccessStatusCode;
            }
            catch (TaskCanceledException)
            {
                _logger.Debug("DELETE request was canceled");
                return false;
            }
        }

        public async Task<string> PostAsync<T>(Uri url, T data)
        {
            UpdateRequestHeaders();

            try
            {
                // Serialized with default Newtonsoft settings, so a null data argument is sent as
                // the JSON text null.
                var content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
                var response = await _client.PostAsync(url, content);
                var s = response.Content == null ? null : await response.Content.ReadAsStringAsync();
                _logger.Debug("Response for POST {0}: {1}\n{2}", url.AbsoluteUri, response.StatusCode, s);
                return s;
            }
            catch (TaskCanceledException)
            {
                _logger.Debug("POST request was canceled");
                return string.Empty;
            }
        }

        public async Task<string> PutAsync<T>(Uri url, T data)
        {
            UpdateRequestHeaders();

            try
            {
                var content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
                var response = await _client.PutAsync(url, content);
                var s = response.Content == null ? null : await response.Content.ReadAsStringAsync();
                _logger.Debug("Response for PUT {0}: {1}\n{2}", url.AbsoluteUri, response.StatusCode, s);
                return s;
            }
            catch (TaskCanceledException)
            {
                _logger.Debug("PUT request was canceled");
                return string.Empty;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // There is no finalizer, so only the disposing path does any work.
            if (disposing)
            {
                _client?.Dispose();
            }
        }

        private void UpdateRequestHeaders()
        {
            // add mock header if INT env is used
            if (_environmentProvider.Environment == CryptoEnvironment.Int)
            {
                // Add appends rather than replaces, so without this check the header would gain a
                // duplicate value on every call.
                if (!_client.DefaultRequestHeaders.Contains("x-nlok-mock-auth"))
                {
                    _client.DefaultRequestHeaders.Add("x-nlok-mock-auth", "true");
                }
                return;
            }

            // Replaces any previous Authorization value with the account's current token on each
            // call.
            _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", _userAccount.BearerToken);
        }

        public static Uri AddUrlParams(Uri url, Dictionary<string, string> parameters)
        {
            var uriBuilder = new UriBuilder(url);
            var query = HttpUtility.ParseQueryString(string.Empty);

            foreach (var parameter in parameters)
            {
                // Pairs with a null or empty key or value are left out. For example, {a:"1", b:""}
                // yields a=1.
                if (!string.IsNullOrEmpty(parameter.Key) && !string.IsNullOrEmpty(parameter.Value))
                {
                    query[parameter.Key] = parameter.Value;
                }
            }

            // The collection's ToString URL-encodes the keys and values. UriBuilder then adds the
            // leading question mark.
            uriBuilder.Query = query.ToString();
            return uriBuilder.Uri;
        }
    }
}
