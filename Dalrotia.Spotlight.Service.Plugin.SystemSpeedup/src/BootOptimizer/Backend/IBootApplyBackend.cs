using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.BootOptimizer.Backend
{
    public interface IBootApplyBackend
    {
        void SetSessionId(int sessionId);

        bool ChangeStartupState(IStartupItemBase startupItem);
    }
}
