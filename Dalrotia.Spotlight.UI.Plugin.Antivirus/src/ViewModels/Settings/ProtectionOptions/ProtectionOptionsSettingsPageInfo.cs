using Dalrotia.Spotlight.UI.Common.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.Plugin.Antivirus.ViewModels.Settings.ProtectionOptions
{
    /// <summary>
    /// The "ProtectionOptions" group of the real-time protection, web protection and threat
    /// categories pages, first under "Security".
    /// </summary>
    [ExportEx(typeof(ISettingsPageInfo))]
    public class ProtectionOptionsSettingsPageInfo : SettingsPageInfo
    {
        public ProtectionOptionsSettingsPageInfo() : base("SettingsProtectionOptionsTitle")
        {
        }

        public override string ParentKey => "Security";

        public override float Order => 100;
    }
}
