/*
 * Holds an ordered list of key/value query pairs in which a key may repeat, and renders them as a
 * query string with no leading '?'.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace Dalrotia.Spotlight.Common.Utils.Networking.Web
{
    public sealed class QueryParameterCollection : Collection<(string key, string value)>, IReadOnlyQueryParameterCollection
    {
        /// <summary>
        /// Pairs with both parts empty are dropped, and an empty key writes the value alone, so
        /// ("","x"),("k","") renders as "x&amp;k="; no escaping happens here.
        /// </summary>
        public override string ToString() => string.Join("&", this
            .Where(pair => !string.IsNullOrEmpty(pair.key) || !string.IsNullOrEmpty(pair.value))
            .Select(pair => string.IsNullOrEmpty(pair.key) ? pair.value : $"{pair.key}={pair.value}"));

        public static QueryParameterCollection Create(params (string key, string value)[] queryParameters) =>
            queryParameters
                .Aggregate(
                    new QueryParameterCollection(),
                    (collection, item) =>
                    {
                        collection.Add(item);
                        return collection;
                    });
    }
}
