/*
 * Registers the Web Protection settings page under ProtectionOptions with order 200, lower than
 * the 300 of the threat categories page, titled by SettingsWebProtectionTitle.
 */
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.ProtectionOptions.WebProtection
{
    [ExportEx(typeof(Common.Settings.ISettingsPageInfo))]
    public class WebProtectionSettingsPageInfo : UI.Common.Settings.SettingsPageInfo
    {
        public WebProtectionSettingsPageInfo() : base("SettingsWebProtectionTitle")
        {
        }

        public override string ParentKey => "ProtectionOptions";

        public override float Order => 200;
    }
}
