/*
 * Marked for export as an IModule. RegisterTypes registers the optimizer scanner service in DryIoc
 * under the Optimizer worker task key. The service gets the default CleanerName value as its first
 * argument, and the worker process factory and task runner are resolved from the container.
 */
using DryIoc;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Utils.Worker;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments.Optimizer;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services.Optimizer;
using Dalrotia.Spotlight.Service.Plugin.Interface;
using Dalrotia.Spotlight.Service.Plugin.Interface.Worker;
using Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.Optimizer;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup
{
    [ExportEx(typeof(IModule))]
    public class SystemSpeedupModule: IModule
    {
        public void RegisterTypes(IContainer container)
        {
            container.Register<IOptimizerScannerService>(
                made: Made.Of(() => new OptimizerScannerService(default(CleanerName), Arg.Of<IWorkerProcessFactory>(), Arg.Of<Common.Utils.ITaskRunner>())),
                serviceKey: WorkerTaskId.Optimizer);
        }
    }
}
