using System;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Cookies.Backend
{
    public interface IWorkerBrowserCookiesResolver
    {
        void Initialize(int sessionId, TimeSpan timeout);

        bool Resolve(CookiesIssueStorageItemEntry item);

        void Release();
    }
}
