/*
 * Mutable value type describing one firewall inspection alert: the inspected program's file
 * details, process, parent, hash, size and signatures, with an inspect id and a rule id.
 */
namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall
{
    public struct FirewallAlert
    {
        /// <summary>
        /// InspectAnswer pairs an InspectId of the same type with the RuleAction to take.
        /// </summary>
        public int InspectId { get; set; }
        public FirewallInspectType InspectType { get; set; }
        public string RuleId { get; set; }
        public string Name { get; set; }
        public string ProductName { get; set; }
        public string Company { get; set; }
        public string Version { get; set; }
        public string ProductVersion { get; set; }
        public string Copyright { get; set; }
        public string Comments { get; set; }
        public string Path { get; set; }
        /// <summary>
        /// LastWriteTime, ParentPid, Size and DigitalSignatures are kept as strings, not as parsed
        /// numbers or dates.
        /// </summary>
        public string LastWriteTime { get; set; }
        public int Pid { get; set; }
        public string CommandLine { get; set; }
        public string ParentPid { get; set; }
        public string ParentPath { get; set; }
        public string Sha256 { get; set; }
        public string Size { get; set; }
        public string DigitalSignatures { get; set; }
    }
}
