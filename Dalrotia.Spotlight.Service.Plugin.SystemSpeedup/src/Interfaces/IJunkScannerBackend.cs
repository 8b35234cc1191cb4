using System;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Interfaces
{
    public interface IJunkScannerBackend : IDisposable
    {
        void ScanForItems(IJunkScannerCallback callback, int sessionId);

        void Cancel();
    }
}
