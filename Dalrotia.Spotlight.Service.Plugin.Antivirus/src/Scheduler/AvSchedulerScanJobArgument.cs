/*
 * Wraps a scan profile as a scheduler job argument that round-trips through JSON: ToString
 * serializes it with Newtonsoft.Json, and FromArguments parses it back, returning null instead of
 * throwing when the text cannot be deserialized.
 */
using Dalrotia.Spotlight.Common.Interface.Services.Antivirus;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.Scheduler
{
    [DataContract]
    public class AvSchedulerScanJobArgument
    {
        [DataMember]
        public AvScanProfile Profile { get; }

        public AvSchedulerScanJobArgument(AvScanProfile profile)
        {
            Profile = profile;
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }

        public static AvSchedulerScanJobArgument FromArguments(string arguments)
        {
            try
            {
                return JsonConvert.DeserializeObject<AvSchedulerScanJobArgument>(arguments);
            }
            catch
            {
                return null;
            }
        }
    }
}
