/*
 * Registers the General settings page descriptor as an ISettingsPageInfo export, built from the
 * key "SettingsMenuItem_General", a true flag and no image, with Order 100.
 */
using DryIocAttributes;
using Dalrotia.Spotlight.UI.Common.Settings;

namespace Dalrotia.Spotlight.UI.ViewModels.ViewModels.Settings
{
    [ExportEx(typeof(ISettingsPageInfo))]
#pragma warning disable CS0618
    public class GeneralSettingsPageInfo : SettingsPageInfo
    {
        public GeneralSettingsPageInfo() : base("SettingsMenuItem_General", true, null)
        {

        }

        public override float Order => 100;
    }
#pragma warning restore CS0618
}
