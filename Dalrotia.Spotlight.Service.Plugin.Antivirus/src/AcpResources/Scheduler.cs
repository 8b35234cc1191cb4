/*
 * Describes a scheduler job for the wire: SchedulerJobPayload wraps a SchedulerJob under "data",
 * and SchedulerJobAttributes holds its settings. The two times are kept as serialized strings and
 * exposed as DateTime through wrapper properties that are not serialized.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.AcpResources
{
    /// <summary>
    /// Payload wrapping a scheduler job.
    /// </summary>
    [DataContract]
    public class SchedulerJobPayload
    {
        [DataMember(Name = "data")]
        public SchedulerJob SchedulerJob { get; set; }
    }

    /// <summary>
    /// Data representation of the attributes of a scheduler job.
    /// </summary>
    [DataContract]
    public class SchedulerJobAttributes
    {
        [DataMember(Name = "name")]
        public string Name { get; set; }

        [DataMember(Name = "description")]
        public string Description { get; set; }

        [DataMember(Name = "job_type")]
        public string JobType { get; set; }

        [DataMember(Name = "enabled")]
        public bool Enabled { get; set; }

        [DataMember(Name = "mode")]
        public string Mode { get; set; }

        [DataMember(Name = "interval")]
        public int Interval { get; set; }

        [DataMember(Name = "delete_job")]
        public bool DeleteJob { get; set; }

        [DataMember(Name = "days_of_week")]
        public List<string> DaysOfWeek { get; set; }

        [DataMember(Name = "job_filepath")]
        public string JobFilePath { get; set; }

        [DataMember(Name = "job_state")]
        public string JobState { get; set; }

        /// <summary>
        /// Only this string is serialized; LastStartTimeUtc reads and writes it, so the two never
        /// hold separate values.
        /// </summary>
        [DataMember(Name = "last_start_time")]
        public string SerializedLastStartTime { get; set; }

        public DateTime LastStartTimeUtc
        {
            get
            {
                // A null string gives default(DateTime), midnight of year 1. Otherwise
                // DateTime.Parse reads the string with the current culture, and a string it cannot
                // read throws FormatException.
                return SerializedLastStartTime != null ? DateTime.Parse(SerializedLastStartTime) : new DateTime();
            }
            set
            {
                // Written in the invariant culture with no offset and no fraction, so 12:30:45.9
                // becomes 12:30:45 and the DateTime Kind is not recorded.
                SerializedLastStartTime = value.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            }
        }

        [DataMember(Name = "profile")]
        public string Profile { get; set; }

        [DataMember(Name = "shutdown")]
        public bool Shutdown { get; set; }

        [DataMember(Name = "start_missed_job")]
        public bool StartMissedJob { get; set; }

        [DataMember(Name = "start_time")]
        public string SerializedStartTime { get; set; }

        /// <summary>
        /// Works the same way as LastStartTimeUtc, over SerializedStartTime. The getter's result
        /// has Kind Unspecified when the string carries no offset.
        /// </summary>
        public DateTime StartTimeUtc 
        {
            get
            {
                return SerializedStartTime != null ? DateTime.Parse(SerializedStartTime) : new DateTime();
            }
            set
            {
                SerializedStartTime = value.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
            }
        }

        [DataMember(Name = "visible")]
        public bool Visible { get; set; }
    }
}
