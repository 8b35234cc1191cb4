/*
 * Response listing scheduler tasks; the list stays null until the sender assigns it.
 */
using System;
using System.Collections.Generic;

namespace Dalrotia.Spotlight.Common.Interface.Response
{
    using Dalrotia.Spotlight.Common.Interface.Scheduler;

    [Serializable]
    public class SchedulerGetTasksResponse : DefaultResponse
    {
        public List<SchedulerTask> Tasks { get; set; }
    }
}
