/*
 * Maps a URI to an enriched one; callers must use the returned Uri, since Uri is immutable.
 */
using System;

namespace Dalrotia.Spotlight.Common.Utils.Networking.Url
{
    public interface IUrlQueryEnricher
    {
        Uri Enrich(Uri uri);
    }
}
