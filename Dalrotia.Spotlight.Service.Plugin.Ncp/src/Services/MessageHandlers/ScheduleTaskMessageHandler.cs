/*
 * Applies a ScheduleTaskMessage to the NCP task scheduler. An enabled request creates the task, or
 * updates it, at the request's due time. A disabled request deletes the task. The scheduler's
 * boolean result is logged at verbose level and returned as the reply's Result, with no payload.
 */
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Spotlight.Service.Plugin.Ncp.Scheduler;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Services.MessageHandlers
{
    [ExportEx(typeof(IMessageHandler), IfAlreadyExported.AppendNotKeyed)]
    internal sealed class ScheduleTaskMessageHandler : IMessageHandler
    {
        private readonly INcpTaskScheduler _scheduler;
        private readonly ILogger _logger = LoggerFactory.GetLogger<ScheduleTaskMessageHandler>(Component.ServiceApplicationAll);

        public ScheduleTaskMessageHandler(INcpTaskScheduler scheduler)
        {
            _scheduler = scheduler;
        }

        public bool CanHandle(MessageBase message)
        {
            return message.Id == ScheduleTaskMessage.MessageId;
        }

        public MessageBase Handle(MessageBase message)
        {
            var request = (ScheduleTaskMessage)message;

            var taskData = request.ScheduleTaskData;

            // UtcDateTime turns the due time into UTC, so 10:00 at +02:00 reaches the scheduler as
            // 08:00 UTC. A disable request never reads DueTime.
            var result = request.IsEnabled
                ? _scheduler.CreateOrUpdateTask(taskData, request.DueTime.UtcDateTime)
                : _scheduler.DeleteTask(taskData);

            _logger.Verbose("Schedule task with result: {Result}, TaskEnabled = {TaskEnabled}", result,
                request.IsEnabled);

            return new MessageBase<Nil>
            {
                Result = result
            };
        }
    }
}
