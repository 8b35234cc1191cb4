/*
 * Returns the given URI with extra query parameters merged into it.
 */
using System;

namespace Dalrotia.Spotlight.Common.Utils.Networking.Web
{
    public interface IUrlQueryEnricher
    {
        Uri Enrich(Uri uri);
    }
}
