/*
 * Declares a generic start, cancel and status contract; the unconstrained TStatistics only flows
 * into the response from GetStatus, so each implementation picks its own statistics type.
 */
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.Optimizer
{
    public interface IMasterService<TStatistics>
    {
        DefaultResponse Start(MasterServiceStartArgs args);

        DefaultResponse Cancel();

        MasterServiceStatusResponse<TStatistics> GetStatus();
    }
}
