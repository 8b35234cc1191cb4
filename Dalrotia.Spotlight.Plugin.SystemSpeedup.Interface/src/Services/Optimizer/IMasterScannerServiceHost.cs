using System;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.Optimizer
{
    /// <summary>
    /// IMasterService{MasterScannerStatistics} as its service (host) side sees it. The service's end of the pipe contract: the UI resolves it by this type's name.
    /// Disposable, so the container that made the host releases its progress provider and stop event.
    /// </summary>
    public interface IMasterScannerServiceHost : IMasterService<MasterScannerStatistics>, IDisposable
    {
    }
}
