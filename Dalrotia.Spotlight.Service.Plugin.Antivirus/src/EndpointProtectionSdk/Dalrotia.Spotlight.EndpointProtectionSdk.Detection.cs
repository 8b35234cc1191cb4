/*
 * Holds one detection as plain data: malware name, path, repair status and group id, all settable
 * after construction.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk {
    
    
    public class Detection {
        
        public Detection() {
        }
        
        /// <summary>
        /// Sets only the status and the group id, so MalwareName and Path stay null until they are
        /// assigned.
        /// </summary>
        public Detection(RepairStatus repairStatus, string groupId) {
            this.RepairStatus = repairStatus;
            this.GroupId = groupId;
        }
        
        public string MalwareName { get; set; }
        
        public string Path { get; set; }
        
        public RepairStatus RepairStatus { get; set; }
        
        public string GroupId { get; set; }
    }
}
