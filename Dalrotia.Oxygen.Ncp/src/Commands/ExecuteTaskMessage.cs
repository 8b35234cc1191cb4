/*
 * Wraps one ScheduleTaskData (a task type plus its payload string) for execution; the constructor
 * fixes Id, and ReturnType is Nil.
 */
using System;

namespace Dalrotia.Oxygen.Ncp.Commands
{
    [Serializable]
    public class ExecuteTaskMessage : MessageBase
    {
        public static readonly Guid MessageId = new Guid("{661C3447-2954-4016-97F9-F86828E67DE3}");
        public static Type ReturnType => typeof(Nil);

        public ExecuteTaskMessage()
        {
            Id = MessageId;
        }
        public ScheduleTaskData ScheduleTaskData { get; set; }
    }
}
