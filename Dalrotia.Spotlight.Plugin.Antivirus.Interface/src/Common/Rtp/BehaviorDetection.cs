/*
 * Value type for one behavior detection: detection id, process id and file path, parent process id
 * and path, malware name and trigger info.
 */
namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Rtp
{
    public struct BehaviorDetection
    {
        public string Id { get; set; }
        public int Pid { get; set; }
        public string FilePath { get; set; }
        public int ParentProcessId { get; set; }
        public string ParentProcessPath { get; set; }
        public string MalwareName { get; set; }
        public string TriggerInfo { get; set; }
    }
}
