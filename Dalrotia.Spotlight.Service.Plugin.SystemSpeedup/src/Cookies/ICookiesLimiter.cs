using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Cookies
{
    public interface ICookiesLimiter
    {
        void Init(ResolverMode mode);

        void Update(ResolverMode mode);

        bool ExceedsLimit();

        bool ShowScanned(ResolveStatus status);

        bool CanResolve(ResolveStatus status);
    }
}
