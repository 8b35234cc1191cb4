/*
 * Reverts startup optimization by restoring a snapshot in uninstall mode, but only when the
 * IntegratedBootOptimizer feature is on.
 */
using System;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Arguments;
using Dalrotia.Spotlight.Plugin.SystemSpeedup.Interface.Services;
using Dalrotia.Spotlight.Service.Core.Features;
using Dalrotia.Spotlight.Service.Plugin.Interface.Worker;
using DryIocAttributes;
using static Dalrotia.Spotlight.Common.Interface.Response.EResponse;

namespace Dalrotia.Spotlight.Service.Plugin.SystemSpeedup.WorkerProcessTasks
{
    [ExportEx(typeof(IWorkerProcessTask), ContractKey = WorkerTaskId.RevertStartupOptimization)]
    public class RevertStartupOptimizationTask : IWorkerProcessTask
    {
        private readonly IRestoreService _restoreService;
        private readonly IProductFeatureSet _featureSet;

        public RevertStartupOptimizationTask(IRestoreService restoreService, IProductFeatureSet featureSet)
        {
            _restoreService = restoreService;
            _featureSet = featureSet;
        }

        public void Cancel()
        {
        }

        public int Run(string[] args)
        {
            // With the feature off, the task does nothing and reports success with 0.
            if (!IntegratedBootOptimizerEnabled())
            {
                return 0;
            }

            var response = _restoreService.Restore(new RestoreSnapshotArgs { UninstallMode = true });

            // 0 only for a Success response. Any other response value gives 1.
            return response.Response == Success ? 0 : 1;
        }

        private bool IntegratedBootOptimizerEnabled()
        {
            // A null answer from the feature set counts as disabled.
            return _featureSet.Contains("IntegratedBootOptimizer") ?? false;
        }
    }
}
