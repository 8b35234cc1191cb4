using System;
using System.Collections.Generic;
using System.Threading;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Cookies.Backend.CookieInfos;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Cookies.Backend
{
    /// <summary>
    /// Reads and deletes the cookies of one kind of browser store.
    /// </summary>
    public interface ICookieManager : IDisposable
    {
        Type SupportedCookieInfoType { get; }

        void Initialize(int sessionId);

        IEnumerable<CookieInfo> ReadCookies(Func<CookieInfo, bool> filter, CancellationToken cancellationToken);

        bool DeleteCookie(CookieInfo cookie);
    }
}
