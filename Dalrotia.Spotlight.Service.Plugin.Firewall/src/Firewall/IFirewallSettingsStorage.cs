/*
 * Three readable and writable flags for auto-allowing trusted apps, auto-blocking intruders and
 * enabling the firewall.
 */
namespace Dalrotia.Spotlight.Service.Plugin.Firewall.Firewall
{
    internal interface IFirewallSettingsStorage
    {
        bool IsAutoAllowTrustedApps { get; set; }
        bool IsAutoBlockIntruders { get; set; }
        bool IsFirewallEnabled { get; set; }
    }
}
