using System;
using System.Threading;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Cookies.Backend
{
    public interface IBrowserCookiesScanner : IDisposable
    {
        event EventHandler<CookieFoundEventArgs> OnItemFound;

        bool ScanBrowsers(int sessionId, CancellationToken cancellationToken);
    }
}
