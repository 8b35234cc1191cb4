/*
 * Reads caching directives from HTTP response headers and merges the standard Cache-Control header
 * with the custom X-Dalrotia-Cache-Control header into one value.
 */
using Dalrotia.Acp.Caching.Headers;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using CacheControlHeaderValue = Dalrotia.Acp.Caching.Headers.CacheControlHeaderValue;

namespace Dalrotia.Spotlight.Service.ConnectServicesClient.Rest.Http
{
    internal static class HttpHeadersExtensions
    {
        /// <summary>
        /// Returns null only when neither header is present.
        /// </summary>
        public static CacheControlHeaderValue GetCombinedCacheHeader(this HttpResponseHeaders headers)
        {
            var regularHeader = headers.CacheControl;
            var customHeader = headers.GetXDalrotiaCacheHeader();
            if (regularHeader == null && customHeader == null)
                return null;

            // A no-cache directive in either header wins over any max-age.
            if (regularHeader?.NoCache == true || customHeader?.NoCache == true)
                return CacheControlHeaderValue.WithNoCache();

            // A max-age in the custom header takes precedence. For example, a regular max-age of
            // 60 and a custom max-age of 10 give 10.
            var maxAge = customHeader?.MaxAge ?? regularHeader?.MaxAge;
            // When headers exist but neither has a max-age, an empty header value is returned, not
            // null.
            return maxAge.HasValue ?
                CacheControlHeaderValue.WithMaxAge(maxAge.Value) :
                new CacheControlHeaderValue();
        }

        public static CacheControlHeaderValue GetXDalrotiaCacheHeader(this HttpHeaders headers)
        {
            var customHeader = headers.GetCustomHeaderValue("X-Dalrotia-Cache-Control");
            // A missing or empty custom header yields null rather than a parse attempt.
            return !string.IsNullOrEmpty(customHeader) ? CacheControlHeaderValue.Parse(customHeader) : null;
        }

        public static string GetCustomHeaderValue(this HttpHeaders headers, string name)
        {
            // Only the first value of a repeated header is used.
            return headers.TryGetValues(name, out IEnumerable<string> values)
                ? values.FirstOrDefault()
                : null;
        }

        public static HttpResponseHeaders CreateEmptyResponseHeaders()
        {
            // Provides an empty header collection taken from a new, blank response.
            return new HttpResponseMessage().Headers;
        }
    }
}
