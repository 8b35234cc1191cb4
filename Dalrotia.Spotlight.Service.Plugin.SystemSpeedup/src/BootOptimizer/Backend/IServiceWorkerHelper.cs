namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.Backend
{
    /// <summary>
    /// Tells the service from its worker process, which loads the same plug-in.
    /// </summary>
    public interface IServiceWorkerHelper
    {
        bool IsWorkerProcess();
    }
}
