/*
 * Gets the list of unsecure Wi-Fi networks from the VPN service and asks the service to untrust
 * one network by id.
 */
using Dalrotia.Spotlight.Common.Interface.Issues;
using Dalrotia.Spotlight.Common.Interface.Issues.Details;
using DryIocAttributes;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Dalrotia.Spotlight.Service.Plugin.Vpn
{
    [ExportEx(typeof(IWiFiManager))]
    public class WiFiManager : IWiFiManager
    {
        private readonly IVpnService _vpn;

        public WiFiManager(IVpnService vpn)
        {
            _vpn = vpn;
        }

        public async Task<IEnumerable<UnsecureWifi>> GetUnsecureWifiList()
        {
            // A null or non-array response gives an empty list rather than null.
            if (await _vpn.Request("wifis/getAll") is JArray jWifiList)
            {
                // Keeps only items whose SecurityMode is exactly "Unsecure" and whose TrustMode is
                // not "Untrusted"; an item with no TrustMode passes that second filter. The query
                // is lazy and runs when the result is enumerated.
                return jWifiList.Where(item => GetValue(item, "SecurityMode") == "Unsecure")
                         .Where(item => GetValue(item, "TrustMode") != "Untrusted")
                         .Select(item => new UnsecureWifi(GetValue(item, "Id"), State.Detected, GetValue(item, "Ssid")));
            }
            return new List<UnsecureWifi>();
        }

        public async Task Untrust(string id)
        {
            await _vpn.Request("wifis/untrust", JToken.FromObject(id));
        }

        private string GetValue(JToken item, string key)
        {
            // Non-object items or missing keys give an empty string, so such items fail the
            // "Unsecure" filter.
            if (!(item is JObject jItem) || !jItem.ContainsKey(key))
            {
                return string.Empty;
            }
            return jItem[key].ToString();
        }
    }
}
