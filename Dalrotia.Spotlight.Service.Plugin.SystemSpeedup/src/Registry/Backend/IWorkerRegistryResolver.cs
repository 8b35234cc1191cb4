using System;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Registry.Backend
{
    public interface IWorkerRegistryResolver
    {
        void Initialize(TimeSpan timeout);

        bool Resolve(RegistryIssueStorageItemEntry item);

        void Release();
    }
}
