namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer
{
    /// <summary>
    /// IBootScanServiceBase as its service (host) side sees it. The service's end of the pipe contract: the UI resolves it by this type's name.
    /// </summary>
    public interface IBootScanServiceHost : IBootScanServiceBase
    {
    }
}
