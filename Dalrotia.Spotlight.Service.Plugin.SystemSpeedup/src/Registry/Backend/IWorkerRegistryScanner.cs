using System;
using System.Threading;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Registry.Backend
{
    public interface IWorkerRegistryScanner
    {
        event EventHandler<RegistryScannerItemFoundEventArgs> OnItemFound;

        bool ScanRegistry(int sessionId, CancellationToken cancellationToken, TimeSpan timeout);
    }
}
