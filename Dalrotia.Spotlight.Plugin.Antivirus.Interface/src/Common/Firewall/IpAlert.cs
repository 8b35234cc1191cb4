/*
 * Mutable value type for one IP incident: its type and time, local address and MAC, remote address
 * and domain, matching rule and details.
 */
namespace Dalrotia.Spotlight.Plugin.Antivirus.Interface.Common.Firewall
{
    public struct IpAlert
    {
        public string Time { get; set; }
        public IpIncidentType Type { get; set; }
        public string LocalAddress { get; set; }
        public string LocalMac { get; set; }
        public string RemoteAddr { get; set; }
        public string RemoteDomain { get; set; }
        public string RuleId { get; set; }
        public string Details { get; set; }
    }
}
