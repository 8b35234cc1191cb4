/*
 * Fetches the bytes for a Uri, as a Maybe.
 */
using System;
using Dalrotia.Functional;

namespace Dalrotia.Spotlight.UI.Common.Web
{
    public interface IWebContent
    {
        Maybe<byte[]> Get(Uri uri);
    }
}
