/*
 * Serializable event arguments for an antivirus detection: its detection type, threat name,
 * domain, trigger and category list, on top of DefaultArgs.
 */
using System;

namespace Dalrotia.Spotlight.Common.Interface.Arguments
{
    [Serializable]
    public class AvDetectionArgs : DefaultArgs
    {
        public DetectionType DetectionType { get; set; }
        public string ThreatName { get; set; }
        public string Domain { get; set; }
        public string Trigger { get; set; }
        public string[] Categories { get; set; }
    }
}
