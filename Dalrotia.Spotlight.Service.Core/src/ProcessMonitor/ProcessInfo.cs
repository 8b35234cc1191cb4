/*
 * Serializable plain data holder for one process: its id, name, creation time and image path, and
 * the parent's id and creation time.
 */
using System;

namespace Dalrotia.Spotlight.Service.Core.ProcessMonitor
{
    [Serializable]
    public class ProcessInfo
    {
        public uint ProcessId { get; set; }
        public string ProcessName { get; set; }
        public DateTime CreationTime { get; set; }
        public string ImagePath { get; set; }
        public uint ParentProcessId { get; set; }
        public DateTime ParentCreationTime { get; set; }
    }
}
