/*
 * Declares a single-method contract whose Run returns a BootProtectResponse rather than the
 * DefaultResponse used by the other services.
 */
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer
{
    public interface IBootProtectServiceBase
    {
        BootProtectResponse Run(BootProtectRunArgs args);
    }
}
