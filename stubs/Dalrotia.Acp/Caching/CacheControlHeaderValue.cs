// Replaces Dalrotia.Acp.Caching.Headers.CacheControlHeaderValue of the maker's Dalrotia.Acp library: the no-cache and max-age parts of a cache-control header.
using System;
using System.Globalization;
using System.Linq;

namespace Dalrotia.Acp.Caching.Headers
{
    public class CacheControlHeaderValue
    {
        public bool NoCache { get; set; }

        public TimeSpan? MaxAge { get; set; }

        public static CacheControlHeaderValue WithNoCache() => new CacheControlHeaderValue { NoCache = true };

        public static CacheControlHeaderValue WithMaxAge(TimeSpan maxAge) => new CacheControlHeaderValue { MaxAge = maxAge };

        /// <summary>
        /// Reads a header such as "no-cache" or "public, max-age=600"; unknown directives are skipped and a
        /// max-age that is not a whole number of seconds is ignored.
        /// </summary>
        public static CacheControlHeaderValue Parse(string value)
        {
            var result = new CacheControlHeaderValue();
            if (string.IsNullOrWhiteSpace(value))
            {
                return result;
            }

            foreach (var directive in value.Split(',').Select(d => d.Trim()).Where(d => d.Length > 0))
            {
                var parts = directive.Split(new[] { '=' }, 2);
                var name = parts[0].Trim().ToLowerInvariant();
                if (name == "no-cache")
                {
                    result.NoCache = true;
                }
                else if (name == "max-age" && parts.Length == 2
                         && long.TryParse(parts[1].Trim().Trim('"'), NumberStyles.None, CultureInfo.InvariantCulture, out var seconds))
                {
                    result.MaxAge = TimeSpan.FromSeconds(seconds);
                }
            }

            return result;
        }

        public override string ToString()
        {
            var parts = new[]
            {
                NoCache ? "no-cache" : null,
                MaxAge.HasValue ? "max-age=" + ((long)MaxAge.Value.TotalSeconds).ToString(CultureInfo.InvariantCulture) : null
            };
            return string.Join(", ", parts.Where(p => p != null));
        }
    }
}
