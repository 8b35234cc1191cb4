/*
 * Exposes the WindowsFirewallHelper firewall instance, the registered firewall products and
 * whether the firewall service is running.
 */
using System.Collections.Generic;
using WindowsFirewallHelper;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall
{
    public interface IFirewallManager
    {
        /// <summary>
        /// Fully qualified because this namespace declares its own IFirewall.
        /// </summary>
        WindowsFirewallHelper.IFirewall Instance { get; }
        ICollection<FirewallProduct> RegisteredProducts { get; }
        bool IsServiceRunning { get; }
    }
}
