/*
 * Mutable value type for one firewall application rule: its id and version, the action and type,
 * the matched program by path, hash, size and write time, plus category, source, account SID and
 * trust level.
 */
namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall
{
    public struct FirewallRule
    {
        public string RuleId { get; set; }
        public int Version { get; set; }
        public RuleAction Action { get; set; }
        public RuleType Type { get; set; }
        public string Description { get; set; }
        public string Path { get; set; }
        public string Hash { get; set; }
        public int Size { get; set; }
        public string LastWriteTime { get; set; }
        public bool Reinspect { get; set; }
        public RuleApplicationCategory ApplicationCategory { get; set; }
        public RuleSource Source { get; set; }
        public string AccountSid { get; set; }
        public FirewallTrustLevel TrustLevel { get; set; }
    }
}
