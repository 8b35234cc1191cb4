/*
 * Holds a fixed URI and type, plus a source that can be replaced later through OverrideSource.
 */
using System;

namespace Dalrotia.Spotlight.UI.Common.Url
{
    public sealed class UrlDetails : IUrlDetails
    {
        /// <summary>
        /// A new instance is built on each access, so overriding the source of one empty page
        /// leaves the others unchanged.
        /// </summary>
        public static UrlDetails EmptyPage => new UrlDetails(new Uri("about:blank"), UrlType.None, UrlSource.None);

        public UrlDetails(Uri uri, UrlType type, UrlSource source = UrlSource.None)
        {
            Uri = uri;
            Type = type;
            Source = source;
        }

        public Uri Uri { get; }

        public UrlType Type { get; }

        public UrlSource Source { get; private set; }

        public void OverrideSource(UrlSource source)
        {
            Source = source;
        }
    }
}
