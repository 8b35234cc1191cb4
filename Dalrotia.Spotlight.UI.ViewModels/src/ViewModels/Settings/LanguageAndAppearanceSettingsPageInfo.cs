/*
 * Exports the language-and-appearance settings page descriptor with ParentKey "General" and Order
 * 100; the notifications page uses the same parent with Order 120.
 */
using Dalrotia.Spotlight.UI.Resources;
using Dalrotia.Spotlight.UI.Common.Settings;
using DryIocAttributes;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Settings
{
    [ExportEx(typeof(ISettingsPageInfo))]
#pragma warning disable CS0618
    public class LanguageAndAppearanceSettingsPageInfo : SettingsPageInfo
    {
        public LanguageAndAppearanceSettingsPageInfo() : base("SettingsMenuItem_LanguageAndAppearance", true, "imgLanguageAppearanceMenu")
        {
        }

        public override string ParentKey => "General";
        public override float Order => 100;
    }
#pragma warning restore CS0618
}
