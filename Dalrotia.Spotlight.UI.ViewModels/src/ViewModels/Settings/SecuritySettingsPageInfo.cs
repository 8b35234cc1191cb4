using Dalrotia.Spotlight.UI.Common.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Settings
{
    /// <summary>
    /// The top-level "Security" group of the plug-ins' security pages (protection options, virus
    /// scans, software updater, firewall); between General (100) and Privacy (200), as in the
    /// main menu.
    /// </summary>
    [ExportEx(typeof(ISettingsPageInfo))]
    public class SecuritySettingsPageInfo : SettingsPageInfo
    {
        public SecuritySettingsPageInfo() : base("SettingsMenuItem_Security", true)
        {
        }

        public override float Order => 150;
    }
}
