/*
 * Registers the software updater settings page under the Security parent with order 250, passing a
 * menu item key, a true flag and an image key to the base class.
 */
using DryIocAttributes;
using JetBrains.Annotations;
using Dalrotia.Spotlight.UI.Common.Settings;

namespace Dalrotia.Spotlight.UI.Plugin.SoftwareUpdater.SoftwareUpdater.Settings
{
    [UsedImplicitly]
    [ExportEx(typeof(ISettingsPageInfo))]
    public class SoftwareUpdaterSettingsPageInfo : SettingsPageInfo
    {
        public SoftwareUpdaterSettingsPageInfo()
            : base("SettingsMenuItem_SoftwareUpdater", true, "imgSoftwareUpdaterOptionsLeftMenu")
        {
        }
        public override float Order => 250f;

        public override string ParentKey => "Security";

    }
}
