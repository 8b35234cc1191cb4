using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Startup
{
    public interface IStartupScannerResolverMode : IResolverModeSelector
    {
    }
}
