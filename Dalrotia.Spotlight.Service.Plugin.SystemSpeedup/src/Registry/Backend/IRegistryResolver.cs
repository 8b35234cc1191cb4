namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Registry.Backend
{
    public interface IRegistryResolver
    {
        void Initialize();

        bool Resolve(RegistryIssueStorageItemEntry item);

        void Release();
    }
}
