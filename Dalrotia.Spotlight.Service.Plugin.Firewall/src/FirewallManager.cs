/*
 * Exposes the static members of WindowsFirewallHelper.FirewallManager (the firewall instance,
 * registered third-party products and service state) through the injectable IFirewallManager
 * interface, reading them afresh on each access.
 */
using System.Collections.Generic;
using DryIocAttributes;
using WindowsFirewallHelper;

namespace Dalrotia.Spotlight.Service.Plugin.Firewall
{
    [ExportEx(typeof(IFirewallManager))]
    public class FirewallManager : IFirewallManager
    {
        public WindowsFirewallHelper.IFirewall Instance => WindowsFirewallHelper.FirewallManager.Instance;

        public ICollection<FirewallProduct> RegisteredProducts => WindowsFirewallHelper.FirewallManager.RegisteredProducts;

        public bool IsServiceRunning => WindowsFirewallHelper.FirewallManager.IsServiceRunning;
    }
}
