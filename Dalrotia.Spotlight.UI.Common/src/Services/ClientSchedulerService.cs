/*
 * Manages scheduled tasks on the host from the UI: add, update, remove, list, run now, and set the
 * last-run time. Each method sends its argument object under its own method name and returns the
 * host's typed response. Calls that change or trigger a task return DefaultResponse<bool>, while
 * adding and listing return their own response types.
 */
using System;
using DryIocAttributes;
using Dalrotia.Spotlight.Common.Communication.Client;
using Dalrotia.Spotlight.Common.Communication.Interface;
using Dalrotia.Spotlight.Common.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Response;
using Dalrotia.Spotlight.Common.Interface.Services;

namespace Dalrotia.Spotlight.UI.Common.Services
{
    [ExportEx(typeof(ISchedulerServiceClient))]
    public class ClientSchedulerService : ClientBaseService, ISchedulerServiceClient
    {
        public ClientSchedulerService(IClientCommunicationService communicationService) : base(communicationService)
        {
        }

        /// <summary>
        /// Ties this client to the host-side scheduler interface.
        /// </summary>
        protected override Type HostServiceType => typeof(ISchedulerServiceHost);

        public event EventHandler<SchedulerTaskExecutedArgs> TaskExecuted;

        public SchedulerAddTaskResponse AddTask(SchedulerAddTaskArgs args)
        {
            // The task identity produced by adding a task comes back in SchedulerAddTaskResponse,
            // and later calls name the task through their argument objects.
            return SendCommand<SchedulerAddTaskResponse>(args, nameof(AddTask));
        }

        public DefaultResponse<bool> UpdateTask(SchedulerUpdateTaskArgs args)
        {
            return SendCommand<DefaultResponse<bool>>(args, nameof(UpdateTask));
        }

        public DefaultResponse<bool> RemoveTask(SchedulerTaskIdArgs args)
        {
            // RemoveTask and RunTaskNow both take SchedulerTaskIdArgs, so a single task id object
            // can be reused for either call.
            return SendCommand<DefaultResponse<bool>>(args, nameof(RemoveTask));
        }

        public SchedulerGetTasksResponse GetTasks(SchedulerGetTasksArgs args)
        {
            // The filtering of which tasks are listed is carried in SchedulerGetTasksArgs and
            // applied by the host.
            return SendCommand<SchedulerGetTasksResponse>(args, nameof(GetTasks));
        }

        public DefaultResponse<bool> RunTaskNow(SchedulerTaskIdArgs args)
        {
            return SendCommand<DefaultResponse<bool>>(args, nameof(RunTaskNow));
        }

        public DefaultResponse<bool> SetTaskLastRun(SchedulerSetTaskLastRunArgs args)
        {
            // Lets the client set the last-run time that the host records for a task.
            return SendCommand<DefaultResponse<bool>>(args, nameof(SetTaskLastRun));
        }
    }
}
