using System.Linq;
using System.Web;

using Dalrotia.Spotlight.Common.Interface.Extensions;

using DryIocAttributes;

namespace Dalrotia.Spotlight.Common.Utils.Networking.Url
{
    [ExportEx(typeof(IUrlQueryEnricher))]
    internal sealed class UrlQueryEnricher : IUrlQueryEnricher
    {
        private readonly IQueryParametersProvider _parametersProvider;
        private readonly IUrlQueryParametersMergeStrategy _mergeStrategy;

        public UrlQueryEnricher(IQueryParametersProvider parametersProvider,
            IUrlQueryParametersMergeStrategy mergeStrategy)
        {
            _parametersProvider = parametersProvider;
            _mergeStrategy = mergeStrategy;
        }

        /// <summary>
        /// Escapes again the characters of a decoded query value that would split or alter its
        /// parameter: "1+1=2%" gives "1%2B1%3D2%25". The URI escapes the rest.
        /// </summary>
        internal static string EscapeDecodedValue(string value) =>
            value.Replace("%", "%25").Replace("&", "%26").Replace("=", "%3D").Replace("+", "%2B").Replace("#", "%23");

        /// <summary>
        /// Merges provider parameters into the existing query with the merge strategy. Repeated
        /// key/value pairs are dropped, then the query is rebuilt.
        /// </summary>
        public System.Uri Enrich(System.Uri uri)
        {
            var parsedParameters = HttpUtility.ParseQueryString(uri.Query);

            // One pair per value, so "a=1&a=2" becomes (a,1),(a,2). GetValues may return null,
            // hence the empty fallback. ParseQueryString decodes values, so the characters that would
            // split or alter a parameter are escaped again; the URI escapes the rest as before.
            var currentParameters = parsedParameters.AllKeys
                .Select(key => (key, parsedParameters.GetValues(key) ?? Enumerable.Empty<string>()))
                .SelectMany(item => item.Item2.Select(value => (item.key, EscapeDecodedValue(value))))
                .ToList();

            var parameters = _mergeStrategy.Merge(currentParameters, _parametersProvider.GetQueryParameters());

            // Keys are grouped case-sensitively, in order of each key's first appearance. Within a
            // key, a repeated value is kept once.
            var queryString = parameters
                .GroupBy(x => x.Key)
                .SelectMany(group => group.Select(item => item.Value).ToHashSet()
                    .Select(value => (group.Key, value)))
                .Aggregate(new QueryParameterCollection(),
                    (collection, item) =>
                    {
                        collection.Add(item);

                        return collection;
                    });

            // Only the query is replaced. Scheme, host, port, path and fragment come from the
            // input URI.
            var uriBuilder = new System.UriBuilder(uri)
            {
                Query = queryString.ToString()
            };

            return uriBuilder.Uri;
        }
    }
}
