/*
 * A Uri with its UrlType and UrlSource; the source can be overridden after creation.
 */
using System;

namespace Dalrotia.Spotlight.UI.Common.Url
{
    public interface IUrlDetails
    {
        Uri Uri { get; }

        UrlType Type { get; }

        UrlSource Source { get; }

        void OverrideSource(UrlSource source);
    }
}
