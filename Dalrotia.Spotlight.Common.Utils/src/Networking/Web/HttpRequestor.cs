using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Common.Utils.Networking.Web
{
    /// <summary>
    /// Reads the body of a GET request. The secure requestor accepts only https addresses; the
    /// unsecure one (used for the plain-http connectivity probe) accepts any. A response that is
    /// not a success gives null.
    /// </summary>
    internal sealed class HttpRequestor : IHttpRequestor
    {
        private readonly bool _unsecure;
        private readonly TimeSpan? _requestTimeout;

        public HttpRequestor(bool unsecure, TimeSpan? requestTimeout)
        {
            _unsecure = unsecure;
            _requestTimeout = requestTimeout;
        }

        public string GetResponse(Uri requestUri)
        {
            return GetResponseAsync(requestUri).GetAwaiter().GetResult();
        }

        public async Task<string> GetResponseAsync(Uri requestUri)
        {
            if (!_unsecure && requestUri.Scheme != Uri.UriSchemeHttps)
            {
                throw new ArgumentException($"Only https requests are allowed: {requestUri}", nameof(requestUri));
            }

            using (var client = new HttpClient())
            {
                if (_requestTimeout.HasValue)
                {
                    client.Timeout = _requestTimeout.Value;
                }

                using (var response = await client.GetAsync(requestUri).ConfigureAwait(false))
                {
                    return response.IsSuccessStatusCode
                        ? await response.Content.ReadAsStringAsync().ConfigureAwait(false)
                        : null;
                }
            }
        }
    }
}
