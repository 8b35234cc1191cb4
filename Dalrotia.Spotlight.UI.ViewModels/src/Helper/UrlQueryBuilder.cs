/*
 * Accumulates query key/value pairs into one collection. Every overload ends in Add(key, value,
 * allowEmptyValue), which skips null or empty keys and, unless allowed, null or empty values. The
 * bulk overloads never allow empty values. Build returns the collection instance itself, so later
 * Add calls also appear in a result that was built earlier.
 */
using System.Collections.Generic;
using System.Linq;
using Dalrotia.Spotlight.Common.Utils.Networking.Web;

namespace Dalrotia.Spotlight.UI.ViewModels.Helper
{
    public class UrlQueryBuilder
    {
        private readonly QueryParameterCollection _parameters = new QueryParameterCollection();

        public IReadOnlyQueryParameterCollection Build()
        {
            return _parameters;
        }

        public UrlQueryBuilder Add(IReadOnlyQueryParameterCollection queryParameters)
        {
            return Add(queryParameters.AsEnumerable());
        }

        public UrlQueryBuilder Add(params (string Key, string Value)[] queryParameters)
        {
            return Add(queryParameters.AsEnumerable());
        }

        public UrlQueryBuilder Add(string key, string value, bool allowEmptyValue = false)
        {
            if (!string.IsNullOrEmpty(key) && (allowEmptyValue || !string.IsNullOrEmpty(value)))
            {
                _parameters.Add((key, value));
            }

            return this;
        }

        private UrlQueryBuilder Add(IEnumerable<(string Key, string Value)> queryParameters)
        {
            foreach (var (key, value) in queryParameters)
            {
                Add(key, value);
            }

            return this;
        }
    }
}
