/*
 * Plain data classes that Newtonsoft.Json reads from and writes to the antivirus scheduler-jobs
 * resource. JsonProperty attributes map the snake_case JSON fields. The other properties rely on
 * Json.NET's default name matching, which ignores case when reading. SchedulerJobPayload wraps one
 * job under "data" as a PUT body, and SchedulerJobs wraps a list under the same key.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.AcpResources
{
    public class SchedulerJobPayload
    {
        [JsonProperty("data")]
        public SchedulerJob SchedulerJob { get; set; }
    }

    public class SchedulerJobs
    {
        [JsonProperty("data")]
        public List<SchedulerJob> ManagedSchedulerJobs { get; set; }
    }

    public class SchedulerJob
    {
        public string Id { get; set; }

        public SchedulerJobAttributes Attributes { get; set; }
    }

    /// <summary>
    /// Times are parsed into DateTime values, while start and end dates stay raw strings. A field
    /// missing from the JSON keeps its default, such as false, 0 or DateTime.MinValue.
    /// </summary>
    public class SchedulerJobAttributes
    {
        public string Name { get; set; }

        public bool Enabled { get; set; }

        public string Profile { get; set; }

        public string Mode { get; set; }

        [JsonProperty("start_date")]
        public string StartDate { get; set; }

        [JsonProperty("start_time_utc")]
        public System.DateTime StartTimeUtc { get; set; }

        [JsonProperty("end_date")]
        public string EndDate { get; set; }

        [JsonProperty("end_time_utc")]
        public System.DateTime EndTimeUtc { get; set; }

        public int Interval { get; set; }

        [JsonProperty("start_missed_job")]
        public bool StartMissedJob { get; set; }

        [JsonProperty("turn_off_computer")]
        public bool TurnOffComputer { get; set; }

        [JsonProperty("shut_down_computer")]
        public bool ShutdownComputer { get; set; }

        [JsonProperty("start_only_idle")]
        public bool StartOnlyIdle { get; set; }

        [JsonProperty("days_of_week")]
        public List<string> DaysOfWeek { get; set; }

        [JsonProperty("last_start_time_utc")]
        public System.DateTime LastStartTimeUtc { get; set; }
    }
}
