using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Support;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Registry
{
    public interface IRegistryScannerResolverMode : IResolverModeSelector
    {
    }
}
