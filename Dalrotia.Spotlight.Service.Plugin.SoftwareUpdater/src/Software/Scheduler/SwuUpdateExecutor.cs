/*
 * Runs a scheduled software update job, taking the job's argument string as the product signature.
 * It first removes that signature from the update-on-reboot cache and then asks the updater client
 * to start the update.
 */
using System;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Service.Core.Scheduler;
using Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.UpdateFlow;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.Scheduler
{
    [ExportEx(typeof(ISchedulerExecutor), IfAlreadyExported.AppendNotKeyed)]
    public class SwuUpdateExecutor : ISchedulerExecutor
    {
        readonly ILogger _logger = LoggerFactory.GetLogger<SwuUpdateExecutor>(Component.Service);
        private readonly ISwuSpotlightClient _swuSpotlightClient;
        private readonly IUpdateOnRebootCache _updateOnRebootCache;

        public SwuUpdateExecutor(
            ISwuSpotlightClient swuSpotlightClient,
            IUpdateOnRebootCache updateOnRebootCache)
        {
            _swuSpotlightClient = swuSpotlightClient;
            _updateOnRebootCache = updateOnRebootCache;
        }

        public Guid ExecutorId => Definitions.Executors[TaskExecutor.SwuUpdate];

        /// <summary>
        /// Every mode and argument string is accepted, and no check is made here.
        /// </summary>
        public bool CanExecute(ExecuteMode mode, string arguments) => true;

        public bool Execute(ExecuteMode mode, string arguments)
        {
            _logger.Information("Scheduled Update for product signature {Signature} started", arguments);

            // Removal happens before the update request, so the cache entry is gone even when the
            // update fails to start.
            _updateOnRebootCache.Remove(arguments);
            // ValueOr(false) turns an absent client result into a failed run.
            return _swuSpotlightClient.InitiateUpdate(arguments).ValueOr(false);
        }
            
        public bool IsValidJob(ExecuteMode mode, string arguments) => true;
    }
}
