/*
 * Collects URL query parameters in insertion order and produces a collection with one entry per
 * key. Every Add overload drops entries with a null or empty key. Null or empty values are also
 * dropped unless allowEmptyValue is set, and the collection and tuple overloads always pass that
 * flag as false. Build keeps the first value added for each key.
 */
using System;
using System.Linq;

using Dalrotia.Spotlight.Common.Utils.Networking.Url;
using Dalrotia.Spotlight.Common.Utils.Timer;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper.Url
{
    public class UrlQueryBuilder
    {
        /// <summary>
        /// Holds every accepted pair, duplicates included. De-duplication happens only in Build,
        /// which copies into a new collection, so the builder stays usable afterwards.
        /// </summary>
        private readonly QueryParameterCollection _parameters = new QueryParameterCollection();

        public IReadOnlyQueryParameterCollection Build()
        {
            var parameters = new QueryParameterCollection();

            foreach (var parameter in _parameters)
            {
                // First value wins. For example, adding (a, 1) and then (a, 2) builds only a=1.
                if (parameters.Any(p => p.Key == parameter.Key))
                    continue;

                parameters.Add(parameter);
            }

            return parameters;
        }

        public UrlQueryBuilder Add(IReadOnlyQueryParameterCollection queryParameters)
            => Add(queryParameters.AsEnumerable());

        public UrlQueryBuilder Add(params (string key, string value)[] queryParameters)
            => Add(queryParameters.AsEnumerable());

        public UrlQueryBuilder Add(string key, string value, bool allowEmptyValue = false)
        {
            if (string.IsNullOrEmpty(key))
                return this;

            if (!allowEmptyValue && string.IsNullOrEmpty(value))
                return this;

            _parameters.Add((key, value));

            return this;
        }

        public UrlQueryBuilder AddStartTimeStamp()
        {
            AddStartTimeStampImpl();
            return this;
        }

        protected void AddStartTimeStampImpl()
        {
            // Repeated calls keep the first timestamp rather than adding another.
            if (_parameters.Any(tuple => tuple.Key.Equals("startTimestamp", StringComparison.Ordinal)))
                return;

            // The value is the current UTC time in Unix milliseconds, as text.
            Add("startTimestamp", DateUtils.ToUnixTimeMilliseconds(DateTime.UtcNow).ToString(), false);
        }

        private UrlQueryBuilder Add(System.Collections.Generic.IEnumerable<(string key, string value)> queryParameters)
        {
            foreach (var (key, value) in queryParameters)
            {
                Add(key, value);
            }

            return this;
        }
    }
}
