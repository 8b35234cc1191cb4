using Dalrotia.Spotlight.UI.Common.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.VirusScanSettings
{
    /// <summary>
    /// The virus scan settings page (key "VirusScan", shown by VirusScanSettings) under "Security",
    /// after the protection options.
    /// </summary>
    [ExportEx(typeof(ISettingsPageInfo))]
    public class VirusScanSettingsPageInfo : SettingsPageInfo
    {
        public VirusScanSettingsPageInfo() : base("SettingsVirusScanMenuOption")
        {
        }

        public override string ParentKey => "Security";

        public override float Order => 200;
    }
}
