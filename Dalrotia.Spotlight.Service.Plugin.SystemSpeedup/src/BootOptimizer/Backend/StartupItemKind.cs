namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.Backend
{
    /// <summary>
    /// The sources of startup items, scanned one after the other in this order.
    /// </summary>
    public enum StartupItemKind
    {
        File,
        Registry,
        Service,
        Scheduler
    }
}
