/*
 * An ordered list of query key/value pairs that renders itself as a query string, keeping
 * duplicates and their order.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace Dalrotia.Spotlight.Common.Utils.Networking.Url
{
    public sealed class QueryParameterCollection : Collection<(string Key, string Value)>, IReadOnlyQueryParameterCollection
    {
        public static QueryParameterCollection Create(params (string Key, string Value)[] queryParameters)
        {
            return queryParameters.Aggregate(new QueryParameterCollection(),
                (collection, item) =>
                {
                    collection.Add(item);

                    return collection;
                });
        }

        public override string ToString()
        {
            // Pairs with both parts empty are dropped, and an empty key emits the value alone.
            // Nothing is escaped: (a,1),("",x),("","") gives "a=1&x".
            return string.Join("&",
                this.Where(pair => !string.IsNullOrEmpty(pair.Key) || !string.IsNullOrEmpty(pair.Value))
                    .Select(pair => string.IsNullOrEmpty(pair.Key) ? pair.Value : pair.Key + "=" + pair.Value));
        }
    }
}
