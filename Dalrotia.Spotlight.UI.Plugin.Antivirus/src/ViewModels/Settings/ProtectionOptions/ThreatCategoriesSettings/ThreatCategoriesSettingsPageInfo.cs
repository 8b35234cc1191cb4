/*
 * Registers a settings page under the ProtectionOptions parent, labelled by the
 * SettingsThreatCategoriesMenuOption key and placed with order 300 among its siblings.
 */
using Dalrotia.Spotlight.UI.Common.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.ProtectionOptions.ThreatCategoriesSettings
{
    [ExportEx(typeof(ISettingsPageInfo))]
    public class ThreatCategoriesSettingsPageInfo : SettingsPageInfo
    {
        public ThreatCategoriesSettingsPageInfo() : base("SettingsThreatCategoriesMenuOption")
        {
        }

        public override string ParentKey => "ProtectionOptions";

        public override float Order => 300;
    }
}
