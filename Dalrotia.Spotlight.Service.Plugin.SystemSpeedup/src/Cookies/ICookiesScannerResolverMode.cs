using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Cookies
{
    public interface ICookiesScannerResolverMode : IResolverModeSelector
    {
    }
}
