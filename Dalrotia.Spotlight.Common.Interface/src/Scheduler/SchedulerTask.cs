/*
 * Describes a scheduled task: its identity, schedule, permissions, run times and the executor Guid
 * that Definitions maps back to a TaskExecutor name. Each constructor fills every property, and
 * Clone produces an independent copy through a Json.NET round trip.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Common.Interface.Scheduler
{
    [Serializable]
    public class SchedulerTask
    {
        /// <summary>
        /// Json.NET uses this public parameterless constructor when Clone deserializes, then
        /// overwrites each settable property from the JSON. Permissions starts at None here but
        /// defaults to Full in the other constructors.
        /// </summary>
        public SchedulerTask()
        {
            TaskId = Guid.NewGuid();
            Origin = TaskOrigin.Internal;
            ExecutorId = Guid.Empty;
            Name = string.Empty;
            Schedule = new TaskSchedule();
            Permissions = TaskPermissions.None;
            NextRun = DateTime.MinValue;
            LastRun = DateTime.MinValue;
            ExecutorArguments = default(string);
            LastRunTimestamp = long.MinValue;
            NextRunTimestamp = long.MinValue;
        }

        public SchedulerTask(string name, TaskOrigin origin, TaskSchedule schedule, Guid executorId,
            string executorArguments = null,
            TaskPermissions permissions = TaskPermissions.Full, DateTime? firstRun = null
            )
        {
            TaskId = Guid.NewGuid();
            Origin = origin;
            ExecutorId = executorId;
            Name = name;
            Schedule = schedule;
            Permissions = permissions;
            // A null firstRun leaves NextRun at DateTime.MinValue, the same value the
            // parameterless constructor uses.
            NextRun = firstRun ?? DateTime.MinValue;
            LastRun = DateTime.MinValue;
            ExecutorArguments = executorArguments;
            LastRunTimestamp = long.MinValue;
            NextRunTimestamp = long.MinValue;
        }

        /// <summary>
        /// Runs the name-based constructor first, which names the task after the Guid text and
        /// draws a random TaskId; the body then replaces that TaskId. Passing Guid g gives Name
        /// g.ToString() in lowercase hyphenated form and TaskId g.
        /// </summary>
        public SchedulerTask(Guid taskId, TaskOrigin origin, TaskSchedule schedule, Guid executorId,
            string executorArguments = null,
            TaskPermissions permissions = TaskPermissions.Full, DateTime? firstRun = null
            ) : this(taskId.ToString(), origin, schedule, executorId, executorArguments, permissions, firstRun)
        {
            TaskId = taskId;
        }

        public int Id { get; set; }
        public long LastRunTimestamp { get; set; }
        public long NextRunTimestamp { get; set; }
        public Guid TaskId { get; set; }
        public string Name { get; set; }
        public TaskOrigin Origin { get; set; }
        public TaskSchedule Schedule { get; set; }
        public TaskPermissions Permissions { get; set; }
        public DateTime NextRun { get; set; }
        public DateTime LastRun { get; set; }
        public Guid ExecutorId { get; set; }
        /// <summary>
        /// Searches Definitions.Executors by value, building a new dictionary on each of its two
        /// reads; a known Guid gives the TaskExecutor name, and anything else, such as Guid.Empty,
        /// gives the Guid's own text. Being get-only, it is written by Clone's serialization but
        /// not read back.
        /// </summary>
        public string ExecutorName => Definitions.Executors.ContainsValue(ExecutorId)
            ? Definitions.Executors.FirstOrDefault(item => item.Value == ExecutorId).Key.ToString()
            : ExecutorId.ToString();
        public string ExecutorArguments { get; set; }

        public SchedulerTask Clone()
        {
            // The JSON round trip gives the clone its own TaskSchedule and keeps Id and TaskId.
            return JsonConvert.DeserializeObject<SchedulerTask>(JsonConvert.SerializeObject(this));
        }
    }
}
