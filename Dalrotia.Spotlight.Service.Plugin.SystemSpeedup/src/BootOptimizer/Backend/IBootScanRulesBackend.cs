using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.Backend
{
    public interface IBootScanRulesBackend
    {
        bool Load(int sessionId);

        bool Apply(BootStoreItem item);

        bool Unload();
    }
}
