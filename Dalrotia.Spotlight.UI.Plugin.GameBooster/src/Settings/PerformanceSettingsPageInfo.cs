/*
 * Registers a Performance settings page that is always visible, titled by the
 * SettingsMenuItem_Performance key and placed at order 300.
 */
namespace Dalrotia.Spotlight.UI.Plugin.GameBooster.Settings
{
    using DryIocAttributes;
    using Dalrotia.Spotlight.UI.Common.Settings;

    [ExportEx(typeof(ISettingsPageInfo))]
    public class PerformanceSettingsPageInfo : SettingsPageInfo
    {
        public PerformanceSettingsPageInfo()
            : base("SettingsMenuItem_Performance", true)
        {
        }

        public override float Order => 300;
    }
}
