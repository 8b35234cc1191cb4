/*
 * Maps a UrlType to a page string, and tells whether a URL type or Uri is a plans URL.
 */
using System;

namespace Dalrotia.Spotlight.UI.Common.Url
{
    public interface IPageLookup
    {
        string GetPage(UrlType urlType);

        bool IsPlansUrlType(UrlType urlType);

        bool IsPlansUrlType(Uri url);
    }
}
