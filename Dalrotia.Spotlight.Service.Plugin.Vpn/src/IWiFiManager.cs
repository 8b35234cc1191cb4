/*
 * Contract for listing Wi-Fi networks reported as unsecure and removing trust from one by its id.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;

namespace Dalrotia.Spotlight.Service.Plugin.Vpn
{
    public interface IWiFiManager
    {
        Task<IEnumerable<UnsecureWifi>> GetUnsecureWifiList();

        Task Untrust(string id);
    }
}
