using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Junk.Backend
{
    public interface IJunkLimiter
    {
        void Init(ResolverMode mode, ulong totalSize);

        void Update(ResolverMode mode);

        bool ExceedsLimit(long size);

        bool ShowScanned(ResolveStatus status);

        bool CanResolve(ResolveStatus status);
    }
}
