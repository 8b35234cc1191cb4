using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Junk
{
    public interface IJunkSmartScannerResolverMode : IResolverModeSelector
    {
    }
}
