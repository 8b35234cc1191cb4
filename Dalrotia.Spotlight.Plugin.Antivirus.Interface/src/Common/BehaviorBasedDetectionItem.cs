/*
 * Serializable record of one behavior-based detection: its id, malware name, file, parent, trigger
 * and current detection status.
 */
using System;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common
{
    [Serializable]
    public class BehaviorBasedDetectionItem
    {
        public string Id { get; set; }
        public string Malware { get; set; }
        public string File { get; set; }
        public string Parent { get; set; }
        public string Trigger { get; set; }
        public DetectionStatus DetectionStatus { get; set; }
	}
}
