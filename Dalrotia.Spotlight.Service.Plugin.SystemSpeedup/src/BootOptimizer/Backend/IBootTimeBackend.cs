namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.Backend
{
    public interface IBootTimeBackend
    {
    }
}
