using System;

namespace Dalrotia.Spotlight.Common.Interface.Issues.Details
{
    /// <summary>
    /// A Wi-Fi network without security that the user has not untrusted yet; the id is the VPN
    /// service's id of the network.
    /// </summary>
    [Serializable]
    public class UnsecureWifi : IssueDetail
    {
        public UnsecureWifi()
        {
        }

        public UnsecureWifi(string id, State state, string ssid)
            : base(id, state)
        {
            Ssid = ssid;
        }

        public string Ssid { get; set; }
    }
}
