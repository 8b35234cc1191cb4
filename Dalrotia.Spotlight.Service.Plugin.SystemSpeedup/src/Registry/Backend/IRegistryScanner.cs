using System;
using System.Threading;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Registry.Backend
{
    public interface IRegistryScanner
    {
        event EventHandler<RegistryScannerItemFoundEventArgs> OnItemFound;

        bool ScanRegistry(int sessionId, CancellationToken cancellationToken);
    }
}
