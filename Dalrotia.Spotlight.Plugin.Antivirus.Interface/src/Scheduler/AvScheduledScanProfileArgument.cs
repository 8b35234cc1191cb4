/*
 * Scheduled scan argument that runs one scan profile; it is identified in JSON by Id "Profile" and
 * turned into scan arguments with that single profile and no locations.
 */
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Arguments;
using Dalrotia.Spotlight.Common.Interface.Services.Antivirus;
using System;
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Scheduler
{
    [DataContract]
    public class AvScheduledScanProfileArgument : AvScheduledScanArgumentBase
    {
        /// <summary>
        /// nameof(Profile) evaluates to "Profile", the same text as ProfileIdentifier and the case
        /// FromArguments matches, so renaming the property would change the stored Id.
        /// </summary>
        [DataMember]
        public override string Id => nameof(Profile);

        [DataMember]
        public AvScanProfile Profile { get; }

        /// <summary>
        /// Json.NET rebuilds the get-only Profile and Name through this constructor by matching the
        /// parameter names to the JSON properties.
        /// </summary>
        public AvScheduledScanProfileArgument(AvScanProfile profile, string name) : base(name)
        {
            Profile = profile;
        }

        /// <summary>
        /// Profiles holds exactly one element and Locations is an empty array.
        /// </summary>
        public override AntivirusScanArgs ToAntivirusScanArgs(Guid taskId)
        {
            return new AntivirusScanArgs
            {
                ScanType = AvScanType.Default,
                Name = Name,
                Profiles = new[] { Profile },
                Locations = Array.Empty<string>(),
                ActionOnDetection = ActionOnDetection,
                SchedulerTaskId = taskId
            };
        }
    }
}
