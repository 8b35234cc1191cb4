/*
 * Declares the contract for applying boot optimization: the base interface has Optimize, GetStatus
 * and a Finished event, and the host interface extends it with Cancel and per-item OptimizeItem.
 */
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Events;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer
{
    public interface IBootApplyServiceBase
    {
        DefaultResponse Optimize(BootApplyOptimizeArgs args);

        BootOptimizerCommandStatusResponse GetStatus();

        event BootApplyFinishedEventHandler Finished;
    }

    /// <summary>
    /// Callers holding only IBootApplyServiceBase cannot cancel or optimize single items; they need
    /// the host interface for that.
    /// </summary>
    public interface IBootApplyServiceHost: IBootApplyServiceBase
    {
        void Cancel();

        DefaultResponse OptimizeItem(BootApplyOptimizeItemArgs args);
    }
}
