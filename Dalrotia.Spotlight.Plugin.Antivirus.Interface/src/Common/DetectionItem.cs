/*
 * Serializable record of one detection with id, name, malware name and status; ScanFinishedDto
 * holds a list of these.
 */
using System;

namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common
{
    [Serializable]
    public class DetectionItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Malware { get; set; }
        public DetectionStatus DetectionStatus { get; set; }
	}
}
