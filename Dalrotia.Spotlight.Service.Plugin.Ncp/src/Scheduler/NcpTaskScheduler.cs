/*
 * Keeps the NCP's scheduled tasks registered with the shared IScheduler. Each task type has a
 * fixed GUID, so tasks are added once and updated in place after that. ScheduleAll goes through
 * the Schedules table, skips OnDemand entries, and creates or updates each remaining type with the
 * current UTC time as due time; it then makes sure the separate startup task exists.
 * CreateOrUpdateTask serializes the task data as the payload and attaches a fresh copy of the
 * type's schedule. The constructor subscribes to TaskExecuted, so each run of the startup task
 * leads to a check that re-adds it if it is gone.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Dalrotia.Oxygen.Ncp.Commands;
using Dalrotia.Spotlight.Common.Interface.Scheduler;
using Dalrotia.Spotlight.Common.Utils.Logging;
using Dalrotia.Spotlight.Common.Utils.Timer;
using Dalrotia.Spotlight.Service.Core.Scheduler;
using DryIocAttributes;
using Serilog;

namespace Dalrotia.Spotlight.Service.Plugin.Ncp.Scheduler
{
    public interface INcpTaskScheduler
    {
        /// <summary>
        /// Every ScheduleType passed here must be a key of both static tables, because the lookups
        /// use the indexer and throw KeyNotFoundException for a missing key.
        /// </summary>
        bool CreateOrUpdateTask(ScheduleTaskData taskData, DateTime dueTime);
        bool DeleteTask(ScheduleTaskData taskData);
        void ScheduleAll();
        /// <summary>
        /// Returns false when no task is stored under the type's GUID; it never creates one.
        /// </summary>
        bool Reschedule(ScheduleTaskData.ScheduleType task, DateTime dueTime);
    }

    /// <summary>
    /// Every instance reads the same static Schedules and Tasks tables, so all instances agree on
    /// the GUID and schedule for each type.
    /// </summary>
    [ExportEx(typeof(INcpTaskScheduler))]
    public class NcpTaskScheduler : INcpTaskScheduler
    {
        // Schedule interval configuration for each type of task
        private static readonly IReadOnlyDictionary<ScheduleTaskData.ScheduleType, TaskSchedule> Schedules =
            new Dictionary<ScheduleTaskData.ScheduleType, TaskSchedule>
            {
                [ScheduleTaskData.ScheduleType.DalrotiaSupportScan] =
                    new TaskSchedule
                    {
                        Frequency = TaskFrequency.OnDemand,
                        CatchMissed = true
                    },

                [ScheduleTaskData.ScheduleType.ExpertRulesScan] =
                    new TaskSchedule
                    {
                        Frequency = TaskFrequency.Daily,
                        CatchMissed = true
                    },

                [ScheduleTaskData.ScheduleType.ConfigurationUpdate] =
                    new TaskSchedule
                    {
                        Frequency = TaskFrequency.Daily,
                        CatchMissed = true
                    },

                [ScheduleTaskData.ScheduleType.ExclusionSync] =
                    new TaskSchedule
                    {
                        Frequency = TaskFrequency.Daily,
                        CatchMissed = true
                    },

                [ScheduleTaskData.ScheduleType.DalrotiaCampaignScan] =
                    new TaskSchedule
                    {
                        Frequency = TaskFrequency.Daily,
                        CatchMissed = true
                    }
            };

        // Identifiers to identify used scheduled tasks
        private static readonly IReadOnlyDictionary<ScheduleTaskData.ScheduleType, Guid> Tasks =
            new Dictionary<ScheduleTaskData.ScheduleType, Guid>
            {
                [ScheduleTaskData.ScheduleType.DalrotiaSupportScan] = Guid.Parse("{7F40B112-DB16-4A7E-8044-C396F83DC36C}"),
                [ScheduleTaskData.ScheduleType.ExpertRulesScan] = Guid.Parse("{B9657C65-8D92-4D16-89C9-A6A44AE7D425}"),
                [ScheduleTaskData.ScheduleType.ConfigurationUpdate] = Guid.Parse("{CAF5371C-B4D2-41A0-9A22-5A2693D3AECF}"),
                [ScheduleTaskData.ScheduleType.ExclusionSync] = Guid.Parse("{92E54263-A43C-4482-B737-A75C056065E5}"),
                [ScheduleTaskData.ScheduleType.DalrotiaCampaignScan] = Guid.Parse("{97E70EDF-5019-402E-A67F-03D42ED4599B}")
            };
        
        private readonly IScheduler _scheduler;
        private readonly IClock _clock;
        private readonly ILogger _logger = LoggerFactory.GetLogger<NcpTaskScheduler>();

        public NcpTaskScheduler(IScheduler scheduler,
            IClock clock)
        {
            _scheduler = scheduler;
            // The handler stays attached for this instance's lifetime, so every startup-task
            // execution is followed by the existence check in ScheduleStartupTask.
            _scheduler.TaskExecuted += OnTaskExecuted;
            _clock = clock;
        }

        public bool CreateOrUpdateTask(ScheduleTaskData taskData, DateTime dueTime)
        {
            // The payload is the JSON form of the whole taskData object, not only its Payload
            // string.
            var payload = JsonConvert.SerializeObject(taskData);
            var id = Tasks[taskData.Type];

            // GetSchedule returns a new TaskSchedule, so the Frequency change below can never
            // reach the static Schedules entry that ScheduleAll reads to skip OnDemand types.
            var task =
                new SchedulerTask(
                    taskData.Type.ToString(),
                    TaskOrigin.Internal,
                    GetSchedule(taskData.Type),
                    Definitions.Executors[TaskExecutor.Ncp],
                    payload,
                    TaskPermissions.Deletable | TaskPermissions.Editable,
                    dueTime)
                {
                    TaskId = id
                };

            // In the table only DalrotiaSupportScan is OnDemand, and ScheduleAll never passes it,
            // so this branch is taken only for direct calls with that type.
            if (task.Schedule.Frequency == TaskFrequency.OnDemand)
            {
                // Tasks with none frequency are oneshot tasks, we switch them to
                // run once a day so that if still queued on disk and not executed,
                // won't execute immediately once product restarts (possibly AC updates)
                task.Schedule.Frequency = TaskFrequency.Daily;
            }

            // The lookup uses the fixed GUID, so a second call for the same type updates the
            // stored task rather than adding a duplicate.
            if (!_scheduler.ContainsTask(id))
            {
                _logger.Debug("Adding task {@SchedulerTask}", task);
                return _scheduler.AddTask(task);
            }

            _logger.Debug("Updating task {@SchedulerTask}", task);
            return _scheduler.UpdateTask(task);
        }

        public bool DeleteTask(ScheduleTaskData taskData)
        {
            var id = Tasks[taskData.Type];

            _logger.Debug("Removing task {Type} Id {Id}", taskData.Type, id);

            return _scheduler.RemoveTask(id);
        }

        public bool Reschedule(ScheduleTaskData.ScheduleType task, DateTime dueTime)
        {
            // With ?., a missing task gives null instead of throwing; an unknown type still throws
            // in the Tasks lookup.
            var currentTask = _scheduler.GetTask(Tasks[task])?.Clone();

            if (currentTask == null)
            {
                return false;
            }

            // Only NextRun is set; the schedule, payload and id stay as GetTask returned them.
            currentTask.NextRun = dueTime;
            return _scheduler.UpdateTask(currentTask);
        }

        public void ScheduleAll()
        {
            // One try block covers the whole loop and the startup step, so the first exception
            // stops all remaining tasks and ScheduleStartupTask; it is logged and not rethrown.
            try
            {
                _logger.Debug("Scheduling NCP tasks");

                foreach (var schedule in Schedules)
                {
                    // DalrotiaSupportScan has no recurring schedule and is only created on request
                    // through CreateOrUpdateTask.
                    if (schedule.Value.Frequency == TaskFrequency.OnDemand)
                    {
                        continue;
                    }

                    // Tasks created here carry an empty Payload; the serialized JSON still holds
                    // the Type.
                    var taskData = new ScheduleTaskData
                    {
                        Type = schedule.Key,
                        Payload = string.Empty
                    };

                    // Each call passes the clock's current UTC time, so running ScheduleAll again
                    // sends UpdateTask a task whose due time is the new now.
                    var result = CreateOrUpdateTask(taskData, _clock.UtcNow);
                    _logger.Verbose("Schedule task, result = {Result}", result);
                }
                
                // Runs only after the loop has finished without an exception.
                ScheduleStartupTask();
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "NCP Schedule All failed");
            }
        }

        /// <summary>
        /// Adds the startup task only when its id is absent, so repeated calls from ScheduleAll and
        /// OnTaskExecuted never add it twice; the result of AddTask is ignored.
        /// </summary>
        private void ScheduleStartupTask()
        {
            if (_scheduler.ContainsTask(NcpStartupTaskDefaults.EventTaskId))
            {
                _logger.Debug("NCP startup task already exists and is scheduled");
                return;
            }
            
            // Unlike the table-driven tasks, this schedule is OnDemand with CatchMissed false, and
            // it is not switched to Daily.
            var schedule = new TaskSchedule
            {
                Frequency = TaskFrequency.OnDemand,
                CatchMissed = false
            };

            // The due time is null here, whereas every NCP task gets a DateTime.
            var task =
            new SchedulerTask(
                NcpStartupTaskDefaults.EventTaskName,
                TaskOrigin.Internal,
                schedule,
                Definitions.Executors[TaskExecutor.NcpStartup],
                NcpStartupTaskDefaults.EventTaskArgument,
                TaskPermissions.Deletable | TaskPermissions.Editable,
                null)
            {
                TaskId = NcpStartupTaskDefaults.EventTaskId
            };

            _logger.Information("NCP startup task does not exist, adding it now");
            _scheduler.AddTask(task);
        }
        
        /// <summary>
        /// Executions of other tasks are ignored; for the startup task, ScheduleStartupTask either
        /// just logs or adds the task back when the scheduler no longer holds it.
        /// </summary>
        private void OnTaskExecuted(object sender, TaskExecutedEventArgs args)
        {
            if (args.TaskId == NcpStartupTaskDefaults.EventTaskId) 
            {
                _logger.Information("{Function} Rescheduling NCP startup task", nameof(OnTaskExecuted));

                ScheduleStartupTask();
            }
        }

        /// <summary>
        /// Copies five fields: CatchMissed, DayOfMonth, Days, Frequency and Time. Any other
        /// TaskSchedule property keeps its default. An unknown type throws KeyNotFoundException.
        /// </summary>
        private static TaskSchedule GetSchedule(ScheduleTaskData.ScheduleType type)
        {
            var schedule = Schedules[type];

            return new TaskSchedule
            {
                CatchMissed = schedule.CatchMissed,
                DayOfMonth = schedule.DayOfMonth,
                Days = schedule.Days,
                Frequency = schedule.Frequency,
                Time = schedule.Time
            };
        }
    }
}
