using System;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Cookies.Backend.CookieInfos;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Cookies.Backend
{
    public interface IBrowserCookiesResolver : IDisposable
    {
        void Initialize(int sessionId);

        bool Resolve(CookieInfo item);
    }
}
