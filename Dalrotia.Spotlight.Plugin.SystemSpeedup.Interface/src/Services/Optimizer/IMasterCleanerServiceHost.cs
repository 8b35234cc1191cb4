using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.Optimizer
{
    /// <summary>
    /// IMasterCleanerServiceBase and IMasterService{MasterCleanerStatistics} as its service (host) side sees it. The service's end of the pipe contract: the UI resolves it by this type's name.
    /// </summary>
    public interface IMasterCleanerServiceHost : IMasterCleanerServiceBase, IMasterService<MasterCleanerStatistics>
    {
    }
}
