/*
 * Carries the options for one scan request: predefined profiles, explicit paths and remediation
 * switches. IsValid and VerifyLocations check these options before they are used.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Antivirus.EndpointProtectionSdk {
    using Dalrotia.Spotlight.Common.Interface.Backends;
    using Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Scanner;
    using System.Collections.Generic;
    using System.Linq;
    
    
    public class EndpointProtectionScanArgs {
        
        public List<PredefinedScans> Profiles { get; set; }
        
        public List<string> Paths { get; set; }
        
        public bool EngineRepair { get; set; }
        
        public bool DeleteInfectedFile { get; set; }
        
        public bool QuarantineInfectedFileBeforeDeletion { get; set; }
        
        public bool PerformSystemCleanupBeforeRemediation { get; set; }
        
        /// <summary>
        /// A request needs at least one profile or one path. For example, null Profiles with one
        /// path gives true, and both null or empty gives false.
        /// </summary>
        public bool IsValid() {
            return (((this.Profiles != null) 
                        && (this.Profiles.Count > 0)) 
                        || ((this.Paths != null) 
                        && (this.Paths.Count > 0)));
        }
        
        public bool VerifyLocations(IFileSystemBackendWithImpersonation fileSystem) {
            if ((this.Paths == null)) {
                return true;
            }
            if ((this.Paths.Count <= 0)) {
                return true;
            }
            // With no paths there is nothing to verify, so profile-only scans pass. Otherwise one
            // existing file or directory is enough: if only one of two paths exists, the result is
            // still true.
            return this.Paths.Any(p => (fileSystem.FileExists(p) || fileSystem.DirectoryExists(p)));
        }
    }
}
