/*
 * Registers the firewall settings page under the Security parent with order 300, passing the
 * integrated-SDK flag from IFirewallInfo to the base page info; the flag is read once, when the
 * page info is constructed.
 */
using Dalrotia.Spotlight.UI.Common.Settings;
using Dalrotia.Spotlight.UI.Plugin.Firewall.Services;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Firewall.Settings
{
    [ExportEx(typeof(ISettingsPageInfo))]
    internal class FirewallSettingsPageInfo : SettingsPageInfo
    {
        public FirewallSettingsPageInfo(IFirewallInfo firewallInfo)
            : base("FirewallSettingsTitle", firewallInfo.IsIntegratedSdk, "imgWall")
        {
        }

        public override float Order => 300f;

        public override string ParentKey => "Security";
    }
}
