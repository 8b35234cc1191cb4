/*
 * Describes a URL request: the UrlType, the source, and extra query parameters. WithParam adds
 * parameters by building a copy, so the original instance is never changed.
 */
using System;
using System.Linq;
using Dalrotia.Common.Guards;
using Dalrotia.Spotlight.Common.Utils.Networking.Url;

namespace Dalrotia.Spotlight.UI.Common.Url
{
    public class UrlParams
    {
        /// <summary>
        /// OAuth and Init build a new instance on each access, so changing one returned value does
        /// not affect later ones.
        /// </summary>
        public static UrlParams OAuth => new UrlParams
        {
            Type = UrlType.Oauth
        };

        public static UrlParams Init => new UrlParams
        {
            Type = UrlType.Init
        };

        public UrlParams()
        {
            Params = new QueryParameterCollection();
        }

        public UrlParams(IReadOnlyQueryParameterCollection additionalParameters)
        {
            Params = Guard.NotNull(additionalParameters, nameof(additionalParameters));
        }

        public UrlParams(params (string key, string value)[] additionalParameters)
        {
            Params = QueryParameterCollection.Create(additionalParameters);
        }

        public UrlType Type { get; set; }

        public UrlSource Source { get; set; }

        public IReadOnlyQueryParameterCollection Params { get; }

        public UrlParams WithParam(string key, string value)
        {
            // Example: new UrlParams(("a","1")).WithParam("b","2") has parameters a=1 and b=2 and
            // keeps the same Type and Source.
            return new UrlParams(QueryParameterCollection.Create(Params.ToArray().Concat(new[] { (key, value) }).ToArray()))
            {
                Source = Source,
                Type = Type
            };
        }
    }
}
