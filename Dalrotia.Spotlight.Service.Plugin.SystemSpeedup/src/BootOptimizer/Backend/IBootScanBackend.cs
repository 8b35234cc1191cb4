using System.Collections.Generic;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.Backend
{
    public interface IBootScanBackend
    {
        List<IStartupItemBase> GetStartupItems(int sessionId, StartupItemKind itemKind);
    }
}
