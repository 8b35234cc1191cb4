/*
 * Pairs a blacklisted domain with a process id and a process path.
 */
namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common
{
    public struct InfoOnDomainBlacklisted
    {
        public string Domain { get; set; }
        public int ProcessId { get; set; }
        public string ProcessPath { get; set; }
    }
}
