/*
 * Declares the boot scan contract in which Analyze, Cancel and GetStatus return response objects
 * and completion is signalled through the Finished event.
 */
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Response;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Events;

namespace Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.BootOptimizer
{
    public interface IBootScanServiceBase
    {
        DefaultResponse Analyze(BootScanAnalyzeArgs args);

        /// <summary>
        /// Unlike IBootApplyServiceHost.Cancel, which returns void, this Cancel returns a
        /// DefaultResponse.
        /// </summary>
        DefaultResponse Cancel();

        BootScanGetStatusResponse GetStatus();

        event BootScanFinishedEventHandler Finished;
    }
}
