/*
 * Post-processes worker statuses before they reach subscribers. When an update finished as NotOk
 * but needs a restart, Process schedules an on-demand scheduler task for that product. It also
 * records the product in the update-on-reboot cache and sets the state code to NotSet on the same
 * status object it returns. Every other status passes through unchanged.
 */
#region

using System;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Interface.Services.SoftwareUpdater.DataContracts;
using Dalrotia.Spotlight.Service.Core.Scheduler;
using Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient.UpdateFlow;
using DryIocAttributes;

#endregion

namespace Dalrotia.Spotlight.Service.Plugin.SoftwareUpdater.Software.OpswatSdkClient
{
    [ExportEx(typeof(IStatusProcessor))]
    internal sealed class StatusProcessor : IStatusProcessor
    {
        private readonly IUpdateOnRebootCache _updateOnRebootCache;
        /// <summary>
        /// Lazy, so the scheduler is resolved only when a task is first added.
        /// </summary>
        private readonly Lazy<IScheduler> _scheduler;

        public StatusProcessor(IUpdateOnRebootCache updateOnRebootCache, Lazy<IScheduler> scheduler)
        {
            _scheduler = scheduler;
            _updateOnRebootCache = updateOnRebootCache;
        }

        public Status Process(Status status)
        {
            if (!IsRebootRequiredBeforeUpdate(status))
            {
                return status;
            }

            ScheduleUpdateOnReboot(status.UpdateResult.Product);
            _updateOnRebootCache.Put(status.UpdateResult.Product);
            // The input object itself is modified, so the caller's instance no longer reports
            // NotOk either.
            status.UpdateResult.StateCode = ResultStateCode.NotSet;

            return status;
        }

        private static bool IsRebootRequiredBeforeUpdate(Status status)
        {
            // The null-conditional makes a status without an UpdateResult fail this test. The
            // dereferences in Process are therefore reached only when an UpdateResult is present.
            return status.CurrentOperation == Operation.Update
                   && status.OperationState == OperationState.Finished
                   && status.UpdateResult?.StateCode == ResultStateCode.NotOk
                   && status.UpdateResult.RestartRequired;
        }
        private void ScheduleUpdateOnReboot(ProductIdentifier productId)
        {
            var schedulerTask = new Common.Interface.Scheduler.SchedulerTask
            {
                Name = $"{productId}-update",
                ExecutorId = Common.Interface.Scheduler.Definitions.Executors[Common.Interface.Scheduler.TaskExecutor.SwuUpdate],
                ExecutorArguments = productId.Id,
                Permissions = Common.Interface.Scheduler.TaskPermissions.None,
                Origin = Common.Interface.Scheduler.TaskOrigin.SoftwareUpdater,
                Schedule = new TaskSchedule {Frequency = TaskFrequency.OnDemand}
            };

            _scheduler.Value.AddTask(schedulerTask);
        }
    }
}
