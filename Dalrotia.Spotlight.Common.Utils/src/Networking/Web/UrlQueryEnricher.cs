/*
 * Rebuilds a URI's query by merging its current parameters with those from the injected provider,
 * keeping each distinct value under a key.
 */
using System.Linq;
using Dalrotia.Spotlight.Common.Interface.Extensions;
using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Networking.Web
{
    /// <summary>
    /// Registered as an additional unkeyed IUrlQueryEnricher when another implementation is already
    /// exported.
    /// </summary>
    [ExportEx(typeof(IUrlQueryEnricher), IfAlreadyExported.AppendNotKeyed)]
    internal sealed class UrlQueryEnricher : IUrlQueryEnricher
    {
        private readonly IQueryParametersProvider _parametersProvider;

        public UrlQueryEnricher(IQueryParametersProvider parametersProvider)
        {
            _parametersProvider = parametersProvider;
        }

        public System.Uri Enrich(System.Uri uri)
        {
            // ParseQueryString decodes values, so the characters that would split or alter a parameter
            // are escaped again before the query is rebuilt; the URI escapes the rest as before.
            var parsedParameters = System.Web.HttpUtility.ParseQueryString(uri.Query);
            // Grouping keeps keys in first-seen order and drops repeated values under a key by
            // ordinal comparison; e.g. ?a=1&a=1&b plus the provider pair (a,2) yields a=1, a=2 and
            // b, where the bare b parses under a null key that ToString writes as the value alone.
            var enrichedParameters = parsedParameters.AllKeys
                .Select(key => (key, parsedParameters.GetValues(key) ?? Enumerable.Empty<string>()))
                .SelectMany(item => item.Item2.Select(value => (item.key, value: Url.UrlQueryEnricher.EscapeDecodedValue(value))))
                .Concat(_parametersProvider.GetQueryParameters())
                .GroupBy(x => x.key)
                .SelectMany(group =>
                    group.Select(item => item.value).ToHashSet()
                        .Select(value => (group.Key, value)))
                .Aggregate(
                    new QueryParameterCollection(),
                    (collection, item) =>
                    {
                        collection.Add(item);
                        return collection;
                    });

            // An empty collection sets an empty query, so the returned URI then has no '?'.
            return new System.UriBuilder(uri) {Query = enrichedParameters.ToString()}.Uri;
        }
    }
}
