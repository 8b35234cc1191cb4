// Replaces WindowsFirewallHelper's FirewallManager, IFirewall, IFirewallProfile and FirewallProduct: the Windows firewall, its profiles and the third-party firewalls registered with Windows, read and switched through the firewall's COM objects (HNetCfg.FwPolicy2, HNetCfg.FwProducts).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceProcess;

namespace WindowsFirewallHelper
{
    public interface IFirewall
    {
        string Name { get; }

        List<IFirewallProfile> Profiles { get; }

        /// <summary>The profile of the network the machine is on now.</summary>
        IFirewallProfile GetActiveProfile();
    }

    public interface IFirewallProfile
    {
        bool Enable { get; set; }
    }

    public class FirewallProduct
    {
        public FirewallProduct(string friendlyName)
        {
            FriendlyName = friendlyName;
        }

        public string FriendlyName { get; }
    }

    public static class FirewallManager
    {
        private static readonly Lazy<IFirewall> WindowsFirewall = new Lazy<IFirewall>(() => new WindowsFirewall());

        public static IFirewall Instance => WindowsFirewall.Value;

        /// <summary>Other firewalls that registered themselves with Windows.</summary>
        public static ICollection<FirewallProduct> RegisteredProducts
        {
            get
            {
                var products = Com.Create("HNetCfg.FwProducts");
                var count = (int)Com.Get(products, "Count");
                return Enumerable.Range(0, count)
                    .Select(i => new FirewallProduct((string)Com.Get(Com.Call(products, "Item", i), "DisplayName")))
                    .ToList();
            }
        }

        /// <summary>Whether the Windows firewall service (MpsSvc) runs.</summary>
        public static bool IsServiceRunning
        {
            get
            {
                using (var service = new ServiceController("MpsSvc"))
                {
                    return service.Status == ServiceControllerStatus.Running;
                }
            }
        }
    }

    internal sealed class WindowsFirewall : IFirewall
    {
        /// <summary>NET_FW_PROFILE2_DOMAIN, _PRIVATE and _PUBLIC.</summary>
        private static readonly int[] ProfileTypes = { 1, 2, 4 };
        private readonly object _policy = Com.Create("HNetCfg.FwPolicy2");

        public WindowsFirewall()
        {
            Profiles = ProfileTypes.Select(type => (IFirewallProfile)new Profile(_policy, type)).ToList();
        }

        public string Name => "Windows Firewall";

        public List<IFirewallProfile> Profiles { get; }

        public IFirewallProfile GetActiveProfile()
        {
            var current = (int)Com.Get(_policy, "CurrentProfileTypes");
            return Profiles.Cast<Profile>().FirstOrDefault(p => (current & p.Type) != 0);
        }

        private sealed class Profile : IFirewallProfile
        {
            private readonly object _policy;

            public Profile(object policy, int type)
            {
                _policy = policy;
                Type = type;
            }

            public int Type { get; }

            public bool Enable
            {
                get => (bool)Com.Get(_policy, "FirewallEnabled", Type);
                set => _policy.GetType().InvokeMember("FirewallEnabled", BindingFlags.SetProperty, null, _policy, new object[] { Type, value });
            }
        }
    }

    internal static class Com
    {
        public static object Create(string progId)
        {
            return Activator.CreateInstance(Type.GetTypeFromProgID(progId, true));
        }

        public static object Get(object target, string property, params object[] args)
        {
            return target.GetType().InvokeMember(property, BindingFlags.GetProperty, null, target, args);
        }

        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().InvokeMember(method, BindingFlags.InvokeMethod, null, target, args);
        }
    }
}
