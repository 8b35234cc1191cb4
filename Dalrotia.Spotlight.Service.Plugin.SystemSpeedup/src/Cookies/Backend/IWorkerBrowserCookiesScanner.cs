using System;
using System.Threading;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Cookies.Backend
{
    public interface IWorkerBrowserCookiesScanner
    {
        event EventHandler<CookieFoundEventArgs> OnItemFound;

        bool ScanBrowsers(int sessionId, CancellationToken cancellationToken, TimeSpan timeout);
    }
}
