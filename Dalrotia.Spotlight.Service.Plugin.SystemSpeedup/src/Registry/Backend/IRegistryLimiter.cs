using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Registry.Backend
{
    public interface IRegistryLimiter
    {
        void Init(ResolverMode mode, ulong totalEntries);

        void Update(ResolverMode mode);

        bool ExceedsLimit();

        bool ShowScanned(ResolveStatus status);

        bool CanResolve(ResolveStatus status);
    }
}
