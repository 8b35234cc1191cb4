/*
 * Response returning the Guid of a task alongside the status inherited from the base response.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Response
{
    using Dalrotia.Spotlight.Common.Interface.Scheduler;

    [Serializable]
    public class SchedulerAddTaskResponse : DefaultResponse
    {
        public Guid TaskId { get; set; }
    }
}
