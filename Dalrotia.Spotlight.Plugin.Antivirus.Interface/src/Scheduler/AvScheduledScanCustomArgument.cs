/*
 * Scheduled scan argument for user-chosen locations; it is identified in JSON by Id "Custom" and
 * turned into scan arguments that list those locations with no profiles.
 */
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using System;
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scheduler
{
    [DataContract]
    public class AvScheduledScanCustomArgument : AvScheduledScanArgumentBase
    {
        [DataMember]
        public override string Id => "Custom";

        [DataMember]
        public string[] Locations { get; }

        /// <summary>
        /// Json.NET fills the get-only Locations and Name through this constructor by matching the
        /// parameter names to the JSON properties.
        /// </summary>
        public AvScheduledScanCustomArgument(string[] locations, string name) : base(name)
        {
            Locations = locations;
        }

        /// <summary>
        /// Profiles is an empty array, not null; ActionOnDetection and the given scheduler task id
        /// are copied through unchanged.
        /// </summary>
        public override AntivirusScanArgs ToAntivirusScanArgs(Guid taskId)
        {
            return new AntivirusScanArgs
            {
                ScanType = AvScanType.Default,
                Name = Name,
                Profiles = Array.Empty<Spotlight.Common.Interface.Services.Antivirus.AvScanProfile>(),
                Locations = Locations,
                ActionOnDetection = ActionOnDetection,
                SchedulerTaskId = taskId
            };
        }
    }
}
