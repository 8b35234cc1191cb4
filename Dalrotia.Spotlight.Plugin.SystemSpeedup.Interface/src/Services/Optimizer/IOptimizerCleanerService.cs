/*
 * Declares the repair contract on top of ICleanerServiceEvents: StartRepair and CancelRepair
 * return a DefaultResponse, and GetStatus returns a RepairStatusResponse.
 */
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Events;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response.Optimizer;
using Dalrotia.Spotlight.Common.Interface.Response;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.Optimizer
{
    public interface IOptimizerCleanerService : ICleanerServiceEvents
    {
        DefaultResponse StartRepair(RepairStartRepairArgs args);

        DefaultResponse CancelRepair();

        RepairStatusResponse GetStatus(); 
    }
}
