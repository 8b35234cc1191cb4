/*
 * Transfer object naming a process, its parent and the exclusion info for a behavior detection.
 */
using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Dto
{
    public class BehaviorBasedDetection
    {
        public string Process { get; set; }
        public string Parent { get; set; }
        public string ExclusionInfo { get; set; }
    }
}
